/// <summary>
/// Exception carrying only a message; ServerInspector throws it on server-reported errors.
/// </summary>
internal class BackupException : System.Exception
{
	public BackupException(string message) : base(message)
	{
	}
}
