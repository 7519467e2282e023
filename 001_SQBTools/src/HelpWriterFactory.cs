/// <summary>
/// Static class with factory method for getting the appropriate formatter
/// </summary>
internal static class HelpWriterFactory
{
    /// <summary>
    /// Gets a suitable formatter.
    /// </summary>
    public static HelpPrinter CreateWriter(bool html)
    {
        // Plain text is chosen whenever html is false.
        if (!html)
        {
            HelpPrinter formatter = new PlainTextHelpPrinter();
            return formatter;
        }
        return new HtmlHelpWriter();
    }
}
