using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Keeps the logged lines in memory until flushed; flushing hands them to the trace listeners.
/// </summary>
internal class ListLogAppender : NamedLogAppender
{
	private readonly List<string> lines = new List<string>();

	public ListLogAppender(int categoryMask) : base("List", categoryMask)
	{
	}

	public IList<string> Lines
	{
		get { lock (lines) { return lines.ToArray(); } }
	}

	protected override void Write(string line)
	{
		lock (lines)
		{
			lines.Add(line);
		}
	}

	internal override void gcx()
	{
		lock (lines)
		{
			foreach (string line in lines)
			{
				Trace.WriteLine(line);
			}
			lines.Clear();
			Trace.Flush();
		}
	}
}
