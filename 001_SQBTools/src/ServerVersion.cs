/*
 * Extends SqlVersion with a family GUID that is empty until set; HasFamilyGuid is true only after
 * a non-empty GUID is stored. Parse builds a version from the fixed-width text of a server version
 * string.
 */
using System;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal class ServerVersion : SqlVersion
{
  private Guid familyGuid;

  /// <summary>
  /// Only the three version numbers are copied; the family GUID starts empty.
  /// </summary>
  public ServerVersion(SqlVersion src)
    : this(src.Major, src.Minor, src.Build)
  {
  }

  public ServerVersion(int major, int minor, int buildNumber)
    : base(major, minor, buildNumber)
  {
    this.familyGuid = Guid.Empty;
  }

  public static ServerVersion Parse(string serverVersion)
  {
    try
    {
      // The text is read at fixed positions, two digits, two digits and four digits, so
      // "09.00.1399" gives 9, 0 and 1399. Text that is too short or not numeric gives version
      // 0.0.0.
      return new ServerVersion(int.Parse(serverVersion.Substring(0, 2)), int.Parse(serverVersion.Substring(3, 2)), int.Parse(serverVersion.Substring(6, 4)));
    }
    catch
    {
      return new ServerVersion(0, 0, 0);
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public Guid FamilyGuid() => this.familyGuid;

  [System.Runtime.CompilerServices.SpecialName]
  public void FamilyGuid(Guid value) => this.familyGuid = value;

  [System.Runtime.CompilerServices.SpecialName]
  public bool HasFamilyGuid() => this.familyGuid != Guid.Empty;
}
