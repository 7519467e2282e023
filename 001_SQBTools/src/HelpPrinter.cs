using System;
using System.IO;

/// <summary>
/// Writes the help of a command-line spec: the product title line, then the full help.
/// </summary>
internal interface HelpPrinter : IDisposable
{
    void PrintHelp(CommandLineSpec spec, TextWriter writer);

    void PrintProductTitleLine(CommandLineSpec spec, TextWriter writer);
}
