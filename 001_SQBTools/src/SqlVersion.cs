/*
 * Holds a major, minor and build number, which the Set methods can change after construction. The
 * build number defaults to zero.
 */
using System.Globalization;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal class SqlVersion
{
	private int m_major;
	private int m_minor;
	private int m_buildNumber;

	public SqlVersion(int major, int minor)
	{
		m_major = major;
		m_minor = minor;
		m_buildNumber = 0;
	}

	public SqlVersion(int major, int minor, int buildNumber)
	{
		m_major = major;
		m_minor = minor;
		m_buildNumber = buildNumber;
	}

	public int Major
	{
		get { return m_major; }
	}

	public void SetMajor(int value)
	{
		m_major = value;
	}

	public int Minor
	{
		get { return m_minor; }
	}

	public void SetMinor(int value)
	{
		m_minor = value;
	}

	public int Build
	{
		get { return m_buildNumber; }
	}

	public void SetBuild(int value)
	{
		m_buildNumber = value;
	}

	/// <summary>
	/// Only major and minor are shown, formatted with the invariant culture. For example, major 10,
	/// minor 50 and build 1600 prints as "10.50".
	/// </summary>
	public override string ToString()
	{
		return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", Major, Minor);
	}
}
