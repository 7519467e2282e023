using System;
using System.Collections.Generic;

/// <summary>
/// The shared log: a product name, a level and the appenders that receive the messages at or
/// above that level. Messages name their source (e.g. "SHC.HelpSystem").
/// </summary>
internal static class Log2
{
	private static readonly List<ILogAppender> appenders = new List<ILogAppender>();
	private static LogCategory level;
	private static string name = "";

	internal static string Name
	{
		get { return name; }
	}

	internal static LogCategory Level
	{
		get { return level; }
	}

	// Names the log and sets its level
	internal static void Configure(string productName, LogCategory logLevel)
	{
		name = productName;
		level = logLevel;
	}

	internal static List<ILogAppender> GetAppenders()
	{
		return appenders;
	}

	internal static void SetLevel(LogCategory logLevel)
	{
		level = logLevel;
	}

	internal static void Write(LogCategory category, string source, Exception ex, string format, object[] args)
	{
		if (category < level)
		{
			return;
		}
		string message = format == null ? "" : (args == null || args.Length == 0 ? format : string.Format(format, args));
		if (ex != null)
		{
			message = message.Length == 0 ? ex.ToString() : message + Environment.NewLine + ex;
		}
		ILogAppender[] targets;
		lock (appenders)
		{
			targets = appenders.ToArray();
		}
		foreach (ILogAppender appender in targets)
		{
			appender.Append(category, source, message);
		}
	}

	public static void Debug(string source, string format, params object[] args)
	{
		Write(LogCategory.Debug, source, null, format, args);
	}

	public static void Warn(string source, string format, params object[] args)
	{
		Write(LogCategory.Warn, source, null, format, args);
	}

	public static void Warn(string source, Exception ex, string format, params object[] args)
	{
		Write(LogCategory.Warn, source, ex, format, args);
	}
}
