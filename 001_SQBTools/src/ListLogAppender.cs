using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Keeps the most recent logged lines in memory, up to its capacity; flushing hands them to the
/// trace listeners.
/// </summary>
internal class ListLogAppender : NamedLogAppender
{
	private readonly int capacity;
	private readonly List<string> lines = new List<string>();

	public ListLogAppender(int capacity) : base("List", (int)LogCategory.All)
	{
		this.capacity = capacity;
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
			if (lines.Count > capacity)
			{
				lines.RemoveAt(0);
			}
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
