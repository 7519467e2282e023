using System;

/// <summary>
/// The program's logger: each level has the same five shapes (message, format and args, exception,
/// exception with message, exception with format and args), and Trace can also name the category.
/// Messages go to Log2's appenders under this logger's name.
/// </summary>
internal class Logger
{
	/// <summary>
	/// Passed to Log2 with every message as this logger's name.
	/// </summary>
	private readonly string name;

	public Logger(string name)
	{
		this.name = name;
	}

	/// <summary>
	/// A null ex or message means there is none. args is null in overloads that take no format
	/// arguments.
	/// </summary>
	private void Write(LogCategory category, Exception ex, string message, object[] args)
	{
		Log2.Write(category, name, ex, message, args);
	}

	/// <summary>
	/// Only these Trace overloads let the caller pick the category. All the others fix it by their
	/// own name.
	/// </summary>
	public void Trace(LogCategory type, string message)
	{
		Write(type, null, message, null);
	}
	/// <summary>
	/// A call with a message and no arguments binds to the one-string overload, so args is null,
	/// not empty.
	/// </summary>
	public void Trace(LogCategory type, string message, params object[] args)
	{
		Write(type, null, message, args);
	}
	public void Trace(LogCategory type, Exception ex)
	{
		Write(type, ex, null, null);
	}
	public void Trace(LogCategory type, Exception ex, string message)
	{
		Write(type, ex, message, null);
	}
	public void Trace(LogCategory type, Exception ex, string message, params object[] args)
	{
		Write(type, ex, message, args);
	}
	/// <summary>
	/// Trace without a category logs under LogCategory.Trace.
	/// </summary>
	public void Trace(string message)
	{
		Write(LogCategory.Trace, null, message, null);
	}
	public void Trace(string message, params object[] args)
	{
		Write(LogCategory.Trace, null, message, args);
	}
	public void Trace(Exception ex)
	{
		Write(LogCategory.Trace, ex, null, null);
	}
	public void Trace(Exception ex, string message)
	{
		Write(LogCategory.Trace, ex, message, null);
	}
	public void Trace(Exception ex, string message, params object[] args)
	{
		Write(LogCategory.Trace, ex, message, args);
	}
	/// <summary>
	/// Each level below has the same five overloads as Trace, fixed to its own category.
	/// </summary>
	public void Fatal(string message)
	{
		Write(LogCategory.Fatal, null, message, null);
	}
	public void Fatal(string message, params object[] args)
	{
		Write(LogCategory.Fatal, null, message, args);
	}
	public void Fatal(Exception ex)
	{
		Write(LogCategory.Fatal, ex, null, null);
	}
	public void Fatal(Exception ex, string message)
	{
		Write(LogCategory.Fatal, ex, message, null);
	}
	public void Fatal(Exception ex, string message, params object[] args)
	{
		Write(LogCategory.Fatal, ex, message, args);
	}
	public void Verbose(string message)
	{
		Write(LogCategory.Verbose, null, message, null);
	}
	public void Verbose(string message, params object[] args)
	{
		Write(LogCategory.Verbose, null, message, args);
	}
	public void Verbose(Exception ex)
	{
		Write(LogCategory.Verbose, ex, null, null);
	}
	public void Verbose(Exception ex, string message)
	{
		Write(LogCategory.Verbose, ex, message, null);
	}
	public void Verbose(Exception ex, string message, params object[] args)
	{
		Write(LogCategory.Verbose, ex, message, args);
	}
	public void Debug(string message)
	{
		Write(LogCategory.Debug, null, message, null);
	}
	public void Debug(string message, params object[] args)
	{
		Write(LogCategory.Debug, null, message, args);
	}
	public void Debug(Exception ex)
	{
		Write(LogCategory.Debug, ex, null, null);
	}
	public void Debug(Exception ex, string message)
	{
		Write(LogCategory.Debug, ex, message, null);
	}
	public void Debug(Exception ex, string message, params object[] args)
	{
		Write(LogCategory.Debug, ex, message, args);
	}
	public void Info(string message)
	{
		Write(LogCategory.Info, null, message, null);
	}
	public void Info(string message, params object[] args)
	{
		Write(LogCategory.Info, null, message, args);
	}
	public void Info(Exception ex)
	{
		Write(LogCategory.Info, ex, null, null);
	}
	public void Info(Exception ex, string message)
	{
		Write(LogCategory.Info, ex, message, null);
	}
	public void Info(Exception ex, string message, params object[] args)
	{
		Write(LogCategory.Info, ex, message, args);
	}
	public void Warn(string message)
	{
		Write(LogCategory.Warn, null, message, null);
	}
	public void Warn(string message, params object[] args)
	{
		Write(LogCategory.Warn, null, message, args);
	}
	public void Warn(Exception ex)
	{
		Write(LogCategory.Warn, ex, null, null);
	}
	public void Warn(Exception ex, string message)
	{
		Write(LogCategory.Warn, ex, message, null);
	}
	public void Warn(Exception ex, string message, params object[] args)
	{
		Write(LogCategory.Warn, ex, message, args);
	}
	public void Error(string message)
	{
		Write(LogCategory.Error, null, message, null);
	}
	public void Error(string message, params object[] args)
	{
		Write(LogCategory.Error, null, message, args);
	}
	public void Error(Exception ex)
	{
		Write(LogCategory.Error, ex, null, null);
	}
	public void Error(Exception ex, string message)
	{
		Write(LogCategory.Error, ex, message, null);
	}
	public void Error(Exception ex, string message, params object[] args)
	{
		Write(LogCategory.Error, ex, message, args);
	}
}
