using System;
using Microsoft.Win32;

/// <summary>
/// Sets up the program's logger and appenders, and stores the log level in the registry.
/// </summary>
internal class LogConfiguration
{
	/// <summary>
	/// Registry path for the log level; may be null or empty, in which case saving and loading the
	/// level do nothing.
	/// </summary>
	private readonly string strRegLoggingConfigRegKey;
	private readonly string strRegProductName;
	private static ListLogAppender _fileAppender; // Appender to which messages are logged

	/// <summary>Gets the registry key under which the log level is stored.</summary>
	/// <value>The registry key path.</value>
	protected string RegistryKeyPath
	{
		get { return strRegLoggingConfigRegKey; }
	}

	/// <summary>Gets the product name used to name the logger.</summary>
	/// <value>The product name.</value>
	public string ProductName
	{
		get { return strRegProductName; }
	}

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="loggingConfigRegKey">The registry key under which the log level is stored.</param>
	/// <param name="productName">The product name.</param>
	public LogConfiguration(string loggingConfigRegKey, string productName)
	{
		if ((productName == null) || (productName.Length == 0))
		{
			throw new System.ArgumentException("The product name may not be null or \"\"", "productName");
		}
		strRegProductName = productName;
		strRegLoggingConfigRegKey = loggingConfigRegKey;
	}

	// Starts logging
	internal void Start()
	{
		Log2.Configure(ProductName, 0);
		// Create appender
		_fileAppender = new ListLogAppender(127);
		// The list appender is kept in a static field so that flushing, shutdown and the name and
		// id properties can reach it later.
		Log2.GetAppenders().Add((ILogAppender)_fileAppender);
		Log2.GetAppenders().Add((ILogAppender)(new FileLogAppender(0x60)));
	}

	// Stores the current log level in the registry
	internal void SaveLogLevel()
	{
		if (!string.IsNullOrEmpty(RegistryKeyPath))
		{
			var config = Registry.CurrentUser.CreateSubKey(RegistryKeyPath);
			if (config != null)
			{
				// Written as a DWord; LoadLogLevel casts it back through int and then byte, so
				// only the low byte survives a round trip.
				config.SetValue("LogLevel", (int)Log2.Level, RegistryValueKind.DWord);
				config.Close();
			}
		}
	}

	// Reads the log level from the registry
	internal void LoadLogLevel()
	{
		// Resets the level before reading so that a missing key or an unreadable value leaves it
		// at 0 rather than at an earlier setting.
		Log2.SetLevel(0);
		try {
			if (!string.IsNullOrEmpty(RegistryKeyPath))
			{
				var config = Registry.CurrentUser.OpenSubKey(RegistryKeyPath);
				if (config != null)
				{
					// Throws if the value is missing or not a DWord; the empty catch below
					// swallows that, and the key is then never closed.
					int val = (int)config.GetValue("LogLevel");
					var logLevel = (LogCategory)((byte)val);
					Log2.SetLevel(logLevel);
					config.Close();
				}
			}
		}
		catch {}
	}

	internal void SetLogLevel(LogCategory logLevel)
	{
		Log2.SetLevel(logLevel);
	}


	// HasAppender
	// Returns the logging status
	// True: The appender exists
	// False: No appender
	internal bool HasAppender()
	{
		return (_fileAppender != null);
	}


	// Shutdown
	// Terminates logging
	internal void Shutdown()
	{
		// Flush before the appenders are cleared and disposed, or buffered messages are lost.
		FlushAppender();

		Log2.Configure("", 0);

		// Clear appenders
		Log2.GetAppenders().Clear();
		if (_fileAppender != null)
		{
			// Destroy the appender
			_fileAppender.Dispose();
		}
	}

	internal string AppenderName
	{
		// Throws if Start has not run, because the field is still null.
		get { return ((NamedLogAppender)_fileAppender).GetName(); }
	}

	internal string AppenderId
	{
		get { return ((NamedLogAppender)_fileAppender).GetId(); }
	}


	// FlushAppender
	// Flushes the appender, if there is one
	internal void FlushAppender()
	{
		if (_fileAppender != null)
		{
			_fileAppender.gcx();
		}
	}
}
