using System;

/// <summary>
/// The engine's shared Logger, reached as Instance or GetInstance(). Log is an information
/// entry, ErrorFormat an error entry, LogError an error entry for an exception or a value.
/// </summary>
internal sealed class Logger2 : Logger
{
	private static readonly Logger2 instance = new Logger2();

	private Logger2()
		: base("BackupReader")
	{
	}

	public static Logger2 Instance
	{
		get { return instance; }
	}

	public static Logger2 GetInstance()
	{
		return instance;
	}

	public void Log(string format, params object[] args)
	{
		Info(format, args);
	}

	public void ErrorFormat(string format, params object[] args)
	{
		Error(format, args);
	}

	public void LogError(object value)
	{
		Exception ex = value as Exception;
		if (ex != null)
		{
			Error(ex);
		}
		else
		{
			Error("{0}", value);
		}
	}
}
