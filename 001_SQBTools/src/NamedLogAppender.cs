using System;
using System.Diagnostics;

/// <summary>
/// Base of the appenders: a name, an id unique to this process, and the mask of categories taken.
/// </summary>
internal abstract class NamedLogAppender : ILogAppender
{
	private readonly string name;
	private readonly string id;
	private readonly int categoryMask;

	protected NamedLogAppender(string name, int categoryMask)
	{
		this.name = name;
		this.categoryMask = categoryMask;
		id = string.Format("{0}-{1}", name, Process.GetCurrentProcess().Id);
	}

	internal string GetId()
	{
		return id;
	}

	internal string GetName()
	{
		return name;
	}

	public void Append(LogCategory category, string source, string message)
	{
		if ((categoryMask & (int)category) != 0)
		{
			Write(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1,-7} [{2}] {3}", DateTime.Now, category, source, message));
		}
	}

	protected abstract void Write(string line);

	// Flush
	internal virtual void gcx()
	{
	}

	public virtual void Dispose()
	{
		gcx();
	}
}
