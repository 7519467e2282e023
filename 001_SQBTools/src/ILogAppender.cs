using System;

/// <summary>
/// Receives the messages that pass Log2's level.
/// </summary>
internal interface ILogAppender : IDisposable
{
	void Append(LogCategory category, string source, string message);
}
