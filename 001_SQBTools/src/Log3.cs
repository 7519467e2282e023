/*
 * Filters console log messages by a numeric severity against the command-line verbosity mode, then
 * formats, wraps and prints the ones that pass. Each public helper maps to a fixed level: -1
 * unhandled exception, 0 fatal, 1 error, 2 warning, 3 info, 4 verbose, 5 debug. All of them funnel
 * into Write(message, exception, level). Only the unhandled level prints exception details,
 * walking the inner-exception chain.
 */
using System;
using System.Security.Permissions;
using ZalriLio.Shared.Utils.CommandLine;

/// <summary>
/// The link demand requires direct callers to carry the strong-name identity of the given public
/// key.
/// </summary>
[StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9"), CLSCompliant(false)]
internal static class Log3
{
    /// <summary>
    /// Lower levels are more severe, and a message passes when its level is at or below the mode's
    /// ceiling. For example, Normal (ceiling 3) lets warning level 2 through but not verbose level
    /// 4. Any mode not listed here logs nothing.
    /// </summary>
    private static bool ShouldLog(int level)
    {
        switch (CommandLineParser.Mode)
        {
            case Verbosity.Quiet:
                return (1 >= level);

            case Verbosity.Normal:
                return (3 >= level);

            case Verbosity.Verbose:
                return (4 >= level);
        }
        return false;
    }

    public static void Write(string message, int level)
    {
        Write(message, null, level);
    }

    /// <summary>
    /// Prints the message, type and stack trace, then recurses into each inner exception after a
    /// caused-by line. The outermost exception prints first, and the chain stops at the one with no
    /// inner exception.
    /// </summary>
    private static void PrintException(Exception exception)
    {
        Console.WriteLine(exception.Message);
        Console.WriteLine(exception.GetType());
        Console.WriteLine(exception.StackTrace);
        if (exception.InnerException != null)
        {
            Console.WriteLine(Strings.TEXT_CAUSEDBY);
            PrintException(exception.InnerException);
        }
    }

    public static void Write(string message, Exception exception, int level)
    {
        if (ShouldLog(level))
        {
            // Levels 3 and 4 match no case, so info and verbose messages print as given, with no
            // prefix and no wrapping to the console width.
            switch (level)
            {
                case -1:
                    message = TextFormatter.Wrap(string.Format(Strings.FORMAT_UNHANDLEDEXCEPTION, message), ConsoleModeSettings.Columns, 0);
                    break;

                case 0:
                    message = TextFormatter.Wrap(string.Format(Strings.FORMAT_FATALERROR, message), ConsoleModeSettings.Columns, 0);
                    break;

                case 1:
                    message = TextFormatter.Wrap(string.Format(Strings.FORMAT_ERROR, message), ConsoleModeSettings.Columns, 0);
                    break;

                case 2:
                    message = TextFormatter.Wrap(string.Format(Strings.FORMAT_WARNING, message), ConsoleModeSettings.Columns, 0);
                    break;

                case 5:
                    message = TextFormatter.Wrap(string.Format(Strings.FORMAT_DEBUG, message), ConsoleModeSettings.Columns, 0);
                    break;
            }
            Console.WriteLine(message);
            // The exception argument is ignored for every level except -1.
            if ((-1 == level) && (exception != null))
            {
                PrintException(exception);
            }
        }
    }

    public static void Info(string message)
    {
        Write(message, 3);
    }

    public static void Info(string message, Exception exception)
    {
        Write(message, exception, 3);
    }

    public static void Verbose(string message)
    {
        Write(message, 4);
    }

    public static void Verbose(string message, Exception exception)
    {
        Write(message, exception, 4);
    }

    public static void Debug(string message)
    {
        Write(message, 5);
    }

    public static void Debug(string message, Exception exception)
    {
        Write(message, exception, 5);
    }

    public static void Warning(string message)
    {
        Write(message, 2);
    }

    public static void Warning(string message, Exception exception)
    {
        Write(message, exception, 2);
    }

    public static void Error(string message)
    {
        Write(message, 1);
    }

    public static void Error(string message, Exception exception)
    {
        Write(message, exception, 1);
    }

    public static void Fatal(string message)
    {
        Write(message, 0);
    }

    public static void Fatal(string message, Exception exception)
    {
        Write(message, exception, 0);
    }

    public static void LogUnhandled(Exception exception)
    {
        // Uses the exception's own message as the text, so exception must not be null here.
        Write(exception.Message, exception, -1);
    }

    public static void LogUnhandled(string message, Exception exception)
    {
        Write(message, exception, -1);
    }
}
