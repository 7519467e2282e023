using System;
using System.IO;

/// <summary>
/// Appends the logged lines to &lt;temp&gt;/&lt;product&gt;.log.
/// </summary>
internal class FileLogAppender : NamedLogAppender
{
	private readonly string path;

	public FileLogAppender(int categoryMask) : base("File", categoryMask)
	{
		// A fallback file name, used when Log2.Name is empty.
		string product = string.IsNullOrEmpty(Log2.Name) ? "ZalriLio" : Log2.Name;
		path = Path.Combine(Path.GetTempPath(), product + ".log");
	}

	public string FilePath
	{
		get { return path; }
	}

	protected override void Write(string line)
	{
		// Writes through this appender from several threads are serialised, so lines do not
		// interleave.
		lock (this)
		{
			File.AppendAllText(path, line + Environment.NewLine);
		}
	}
}
