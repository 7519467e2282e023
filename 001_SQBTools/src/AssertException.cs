using System;

/// <summary>
/// Thrown by Guard when an internal rule does not hold; the message is formatted only then.
/// </summary>
[Serializable]
internal class AssertException : Exception
{
    public AssertException(string message) : base(message)
    {
    }

    public AssertException(string formatString, params object[] args) : base(string.Format(formatString, args))
    {
    }
}
