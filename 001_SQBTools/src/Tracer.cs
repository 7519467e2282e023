/// <summary>
/// Summary description for Debug
/// </summary>
internal static class Tracer
{
    public static void Trace(string message)
    {
        // The message is passed as a format string, so braces in it make string.Format throw.
        LogWriter.WriteEntry(message, new object[0]);
    }

    internal static readonly int ExtentSize = 65536;
}
