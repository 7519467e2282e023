/// <summary>
/// Pairs the version numbers of a ServerVersion with a separate compatibility major that starts at
/// zero; Major and SetMajor read and write it, hiding the inherited major.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal class CompatibilityVersion : ServerVersion
{
  private int major;

  public CompatibilityVersion(ServerVersion src)
    : base(src)
  {
    this.major = 0;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public new int Major() => this.major;

  [System.Runtime.CompilerServices.SpecialName]
  public new void SetMajor(int value) => this.major = value;
}
