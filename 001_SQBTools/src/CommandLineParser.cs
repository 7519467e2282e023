/*
 * Turns a spec stream and the raw arguments into an ArgumentParser and applies the built-in
 * options: outputwidth, help, force and out. Every failure returns null after setting the exit
 * code: user errors as InvalidCommandLine, spec errors as InternalError. Class-wide static state
 * holds the verbosity mode, the force flag, the writer that replaces console output, and the
 * execution timer. Parse sets the force flag before redirecting so an existing output file can be
 * overwritten. CloseOutput closes the redirect writer, which flushes anything still buffered.
 */
using System;
using System.IO;
using System.Security.Permissions;
using ZalriLio.Shared.Utils.CommandLine;

[StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
internal static class CommandLineParser {
    /// <summary>
    /// Set by RedirectOutput and installed as Console output; CloseOutput closes it.
    /// </summary>
    private static StreamWriter _outputStream;
    /// <summary>
    /// Created at most once, by StartTimer.
    /// </summary>
    static private ExecutionTimer _stopwatch;
    static private Verbosity _helpType;
    static private bool _force = false;

    static internal Verbosity Mode {
        get {
            return _helpType;
        }
    }
    static internal void SetMode(Verbosity value) {
        _helpType = value;
    }
    // Property is to centralise the handling of 'force' behaviour.
    static public bool IsForced {
        get {
            return _force;
        }
        private set {
            _force = value;
        }
    }
    static public bool IsNormalMode {
        get {
            return Verbosity.Normal == Mode;
        }
    }
    static public bool IsModeOne {
        get {
            return Verbosity.Quiet == Mode;
        }
    }
    static public bool IsModeTwo {
        get {
            return Verbosity.Verbose == Mode;
        }
    }

    /// <summary>
    /// Forwards with emitErrorMessages set to true.
    /// </summary>
    static public ArgumentParser Parse(Stream specificationStream, string[] args) {
        return Parse(specificationStream, args, true);
    }
    /// <summary>
    /// Forwards with helpFollowsArguments set to true.
    /// </summary>
    static public ArgumentParser Parse(Stream specificationStream, string[] args, bool emitErrorMessages) {
        return Parse(specificationStream, args, emitErrorMessages, true);
    }
    static public ArgumentParser Parse(Stream specificationStream, string[] args, bool emitErrorMessages, bool helpFollowsArguments) {
        // Becomes true once the title line has been printed in the finally block, so the catch
        // below does not print it a second time.
        bool inErrorHandler = false;
        try {

            CommandLineSpec spec = new CommandLineSpec(specificationStream);

            try {
                // With no arguments and a require-one-of list, parsing fails before the title is
                // printed, so the catch prints the title before the error.
                if (null == args || args.Length == 0) {
                    if (null != spec.GetRequireOneOfArgs) {
                        ProcessExitCode.SetExitCode(ExitCode.InvalidCommandLine);
                        throw new CommandLineException2(string.Format(Strings.ERR_MISSINGREQUIRED, TextFormatter.Join<string>(spec.GetRequireOneOfArgs, ", ")));
                    }
                }

                ArgumentParser cmdLine = null;
                try {
                    cmdLine = new ArgumentParser(spec, args);
                } finally {
                    inErrorHandler = true;
                    if (cmdLine == null) {
                        spec.PrintProductTitleLineToConsole(false);
                    } else {
                        spec.PrintProductTitleLineToConsole(null != cmdLine.GetValue("html"));
                    }
                }

                // The value is unboxed as int, so the spec is expected to declare outputwidth as
                // an Int argument.
                if (null != cmdLine.GetValue("outputwidth")) {
                    ConsoleModeSettings.Columns = (int)cmdLine.GetValue("outputwidth");
                }

                // Help prints and returns null, so force and out are not processed.
                if (null != cmdLine.GetValue("help")) {
                    spec.PrintHelpToConsole(null != cmdLine.GetValue("html"));
                    return null;
                }

                // Must run before the "out" handling so RedirectOutput can overwrite an existing
                // file.
                if (null != cmdLine.GetValue("force")) {
                    CommandLineParser.IsForced = true;
                }

                if (null != cmdLine.GetValue("out")) {
                    string filename = cmdLine.GetValue("out") as string;
                    try {
                        RedirectOutput(filename);
                    } catch (Exception e) {
                        ProcessExitCode.SetExitCode(ExitCode.OutputFileError);
                        Log3.Fatal(string.Format(Strings.ERR_REDIRECTING, filename, e.Message));
                        return null;
                    }
                }
                return cmdLine;

            } catch (CommandLineException2 e) {
                if(!inErrorHandler) {
                    spec.PrintProductTitleLineToConsole(false);
                }
                // Both the error and the "more info" prompt are wrapped to the current console
                // column width.
                Log3.Write(TextFormatter.Wrap(e.Message, ConsoleModeSettings.Columns, 0) + System.Environment.NewLine + TextFormatter.Wrap(string.Format(Strings.PROMPT_MOREINFO, spec.Command), ConsoleModeSettings.Columns, 0), e, 0);
                ProcessExitCode.SetExitCode(ExitCode.InvalidCommandLine);
                return null;
            }
        } catch (MetaDefinitionException e) {
            // Errors in the spec definition itself are reported as InternalError.
            Log3.Write(e.Message, e, 0);
            ProcessExitCode.SetExitCode(ExitCode.InternalError);
            return null;
        }
    }



    /// <summary>
    /// Refuses an existing file unless forced, then replaces Console output with a writer on that
    /// file.
    /// </summary>
    static private void RedirectOutput(string filename) {
        if (!IsForced && System.IO.File.Exists(filename)) {
            ProcessExitCode.SetExitCode(ExitCode.OutputFileError);
            throw new CommandLineException2(string.Format(Strings.ERR_OUTPUTFILEEXISTS, filename));
        }
        Log3.Verbose(string.Format(Strings.LOG_REDIRECTING, filename));
        _outputStream = new System.IO.StreamWriter(filename);
        Console.SetOut(_outputStream);
    }

    /// <summary>
    /// Repeated calls keep the first timer and its start time.
    /// </summary>
    static public void StartTimer() {
        if (_stopwatch == null) {
            _stopwatch = new ExecutionTimer();
        }
    }

    public static void CloseOutput() {
        if (_outputStream != null) {
            try {
                // IOException on close is swallowed so shutdown continues.
                _outputStream.Close();
            } catch (IOException) {
            }
        }
    }


    /// <summary>
    /// Records its creation time; its finalizer prints the elapsed seconds to Console when the
    /// object is collected.
    /// </summary>
    private sealed class ExecutionTimer {
        private readonly DateTime _start;

        internal ExecutionTimer() {
            _start = DateTime.Now;
        }

        ~ExecutionTimer() {
            TimeSpan ts = DateTime.Now - _start;
            Console.WriteLine("Total execution time: " + ts.TotalSeconds + " seconds");
        }
    }
}
