/// <summary>
/// Severity of a log message. Stored as one byte (LogConfiguration saves it in the registry); the
/// values are bits so an appender can take a mask of them, and they rise with severity so a level
/// passes every category at or above it.
/// </summary>
internal enum LogCategory : byte
{
	None = 0,
	Trace = 0x01,
	Debug = 0x02,
	Verbose = 0x04,
	Info = 0x08,
	Warn = 0x10,
	Error = 0x20,
	Fatal = 0x40,
	All = 0x7F
}
