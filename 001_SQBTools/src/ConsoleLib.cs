/*
 * Wraps Windows console facilities for a command-line tool: it declares the native call that
 * registers a console control handler, reads console settings, and watches the input buffer for a
 * cancel key. ConsoleModeSettings runs "mode con" in a child cmd.exe, parses its "name: value"
 * lines into static fields, and serves them through properties. The first property access triggers
 * the parse under a lock, and later accesses reuse the cached fields. ConsoleKeyMonitor switches
 * standard input to raw mode when constructed, lets callers poll for Escape or Ctrl+C without
 * consuming input, and restores the saved mode when disposed.
 */
using System;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

[StrongNameIdentityPermission(SecurityAction.LinkDemand, 
PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
internal partial class ConsoleNative 
{
    /// <summary>
    /// Registers Handler with the console when Add is true and removes it when false. The native
    /// side keeps only a function pointer, so managed code must keep the delegate instance
    /// referenced for as long as it stays registered.
    /// </summary>
    [DllImport("Kernel32")]
    public static extern bool SetConsoleCtrlHandler(CtrlHandler Handler, bool Add);

    public delegate bool CtrlHandler(ConsoleCtrlType CtrlType);
}

/// <summary>
/// LinkDemand makes the runtime check, when a caller is linked, that the immediate caller carries
/// the strong-name identity with the public key given here. Each class in this file carries the
/// same demand.
/// </summary>
[StrongNameIdentityPermission(SecurityAction.LinkDemand, 
PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
internal static class ConsoleModeSettings 
{
    #region Fields

    /// <summary>
    /// Becomes true after the first parse attempt, whether or not it found any values. Until then,
    /// every getter and the Columns setter go through the locked parse.
    /// </summary>
    private static bool cached = false;
    /// <summary>
    /// Each cached field starts at a default and is replaced only when the parsed output holds a
    /// matching key. These defaults are what callers see when cmd.exe can't be started or its
    /// output lacks that line.
    /// </summary>
    private static int cachedLines = 300; // NOTE: default possibly undersize for fullscreen on 1600x1200+ resolutions
    private static int cachedColumns = 80;
    private static int cachedRepeatRate = 31;
    private static int cachedRepeatDelay = 1;
    private static int cachedCodePage = 850;
    /// <summary>
    /// Matches one "name: value" line. The name is a run of characters other than colon, caret, CR
    /// and LF. After the colon comes the rest of the line, which may hold further colons. In each
    /// class, only the first caret negates and the later ones are literal.
    /// </summary>
    private static readonly Regex regex = new Regex("[^:^\r^\n]+:[^\r^\n]+");

    #endregion Fields

    /// <summary>
    /// Returns everything "mode con" wrote to standard output. The whole output is read before
    /// WaitForExit, so a child blocked on a full output pipe can't stall the wait.
    /// </summary>
    private static string RunShellProcess()
    {
        // Start the child process.
        Process p = new Process();
        
        // Redirect the output stream of the child process.
        // Use the command prompt, and execute the method GetConsoleSettings
        p.StartInfo.FileName = "cmd.exe";
        p.StartInfo.Arguments = "/C mode con";
        p.StartInfo.RedirectStandardOutput = true;
        // UseShellExecute must be false for output redirection to be allowed; otherwise Start
        // throws InvalidOperationException, which ParseConsoleSettings swallows.
        p.StartInfo.UseShellExecute = false;
        p.Start();
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();

        return output;
    }

    // The following method retrieves property/value pairs based on the 
    // regular expression format "[^:^\r^\n]+:[^\r^\n]+", where this
    // equates to propertyName1: carriageReturn/newLine propertyName2: etc..
    private static IDictionary<string, int> GetConsoleSettings()
    {
        // Keys are case-sensitive, so the lookups in ParseConsoleSettings must match the names
        // exactly as printed. A name seen twice keeps its last value.
        var settings = new Dictionary<string, int>();

        string output = RunShellProcess();
        // Parse the settings of a console window, using an explicit regular
        // expression       
        MatchCollection matches = regex.Matches(output);
        // For a line such as "    Columns:        120" the match yields name "Columns" and value
        // 120. A value that isn't a whole number raises FormatException, and the catch below skips
        // that line.
        foreach (Match match in matches)
        {
            try
            {
               
                // Get the value of the setting
                string setting = match.Value;
                
                // Parse the setting for property and value
                int separator = setting.IndexOf(':');
                
                // Drops a match that has no name before the colon or nothing after it. IndexOf
                // finds the first colon, so a value that itself contains colons stays whole and
                // then fails int.Parse.
                if(separator < 1 || separator == (setting.Length - 1))
                    continue;

                // Get the property name (if any exists)
                string propertyName = setting.Substring(0, separator).Trim();

                // Get the property value
                int propertyValue = int.Parse(setting.Substring(separator + 1).Trim(), CultureInfo.CurrentCulture);

                // Add the property/value pair to the result
                settings[propertyName] = propertyValue;
            }
            catch (FormatException)
            {
            }
        }

        return settings;
    }

    /// <summary>
    /// InvalidOperationException and Win32Exception, which starting or reading the child process
    /// can raise, are swallowed here. After such a failure, every cached field keeps its default.
    /// </summary>
    private static void ParseConsoleSettings()
    {
        try
        {
            IDictionary<string, int> settings = GetConsoleSettings();
            int propertyValue;

            // Each assignment keeps the field's current value when its key is missing, so partial
            // output updates only the settings it reports.
            cachedLines       = !settings.TryGetValue("Lines"        , out propertyValue) ?       cachedLines  : propertyValue;
            cachedColumns     = !settings.TryGetValue("Columns"      , out propertyValue) ?       cachedColumns  : propertyValue;
            cachedRepeatRate  = !settings.TryGetValue("Keyboard rate", out propertyValue) ?       cachedRepeatRate    : propertyValue;
            cachedRepeatDelay = !settings.TryGetValue("Keyboard delay", out propertyValue) ?       cachedRepeatDelay    : propertyValue;
            cachedCodePage    = !settings.TryGetValue("Code page"    , out propertyValue) ?       cachedCodePage  : propertyValue;
        }
        catch(InvalidOperationException)
        {
        }
        catch(Win32Exception)
        {
        }
    }

    private static void ParseConsoleSettingsIfNeedsBe()
    {
        // Fast path without the lock once settings are cached. The second check under the lock
        // stops two threads that both saw false from each running cmd.exe.
        if (cached)
        {
            return;
        }

        lock(typeof(ConsoleModeSettings))
        {
            // double check
            if (cached)
            {
                // some other thread got there first
                return;
            }

            ParseConsoleSettings();

            // Set even when the parse failed, so a missing or failing cmd.exe is tried only once
            // per process, and the defaults are used from then on.
            cached = true;
        }
    }


    /// <summary>
    /// returns the number of lines of the screen buffer
    /// </summary>
    public static int Lines
    {
        get
        {
            ParseConsoleSettingsIfNeedsBe();

            return cachedLines;
        }
    }

    /// <summary>
    /// gets or sets the (currently set) width of the screen buffer
    /// </summary>
    public static int Columns
    {
        get
        {
            ParseConsoleSettingsIfNeedsBe();

            return cachedColumns;
        }
        set
        {
            // Parsing before storing matters: without it, a later first read would run the parse
            // and overwrite the value set here with the console's own value.
            ParseConsoleSettingsIfNeedsBe();

            cachedColumns = value;
        }
    }

    /// <summary>
    /// returns the rate of keyboard repeat
    /// </summary>
    public static int KeyboardRate
    {
        get
        {
            ParseConsoleSettingsIfNeedsBe();

            return cachedRepeatRate;
        }
    }
    
    /// <summary>
    /// 0 = 0.25s, 1 = 0.50s, 2 = 0.75s, 3 - 1.00s 
    /// </summary>
    public static int KeyboardDelay
    {
        get
        {
            ParseConsoleSettingsIfNeedsBe();

            return cachedRepeatDelay;
        }
    }

    /// <summary>
    /// returns the code page currently in use
    /// </summary>
    public static int CodePage
    {
        get
        {
            ParseConsoleSettingsIfNeedsBe();

            return cachedCodePage;
        }
    }
}

/// <summary>
/// Changes the console input mode for the instance's lifetime. Construct it before polling
/// HasPendingCancelKey, and dispose it to write the saved mode back.
/// </summary>
[StrongNameIdentityPermission(SecurityAction.LinkDemand, 
PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
internal class ConsoleKeyMonitor : ConnectionBase
{
    #region Consts

    /// <summary>
    /// Bit flags of a key event's ControlKeyState. They are combined below to tell plain Ctrl+C
    /// apart from the same key pressed with Shift or Alt.
    /// </summary>
    const int LeftAltPressed   = 0x0002;
    const int RightAltPressed  = 0x0001;
    const int LeftCtrlPressed  = 0x0008;
    const int RightCtrlPressed = 0x0004;
    const int ShiftPressed     = 0x0010;

    /// <summary>
    /// EventType value of a keyboard record; records of any other type are ignored.
    /// </summary>
    const int KeyDownEvent     = 0x0001;

    /// <summary>
    /// Number of records requested on each peek. Pending events beyond this count are not examined,
    /// but the flush below discards them too.
    /// </summary>
    const int InputBufferSize = 128;

    #endregion Consts

    #region Fields

    private IntPtr inputHandle;
    /// <summary>
    /// Input mode read in the constructor and written back by Dispose.
    /// </summary>
    private uint cachedInMode;

    /// <summary>
    /// The Win32 standard-input selector passed to GetStdHandle.
    /// </summary>
    private static readonly IntPtr StdInputHandle = new IntPtr(-10);

    /// <summary>
    /// Filled by PeekConsoleInput through marshalling. The struct lays its fields out in
    /// declaration order, so that order must match the native key record.
    /// </summary>
    public struct KeyEventRecord
    {
        public bool KeyDown;
        public ushort RepeatCount;
        public ushort VirtualKeyCode;
        public ushort VirtualScanCode;
        public char UnicodeChar;
        public uint ControlKeyState;
    }

    public struct InputRecord 
    {
        public ushort EventType;
        public KeyEventRecord KeyEvent;
    }

    #endregion Fields

    #region Platform Invokes

    [DllImport("Kernel32", SetLastError = true)]
    private static extern IntPtr GetStdHandle(IntPtr nStdHandle);
    [DllImport("Kernel32", SetLastError = true)]
    private static extern bool GetConsoleMode(IntPtr hConsoleOutput, out uint mode);
    [DllImport("Kernel32", SetLastError = true)]
    private static extern bool SetConsoleMode(IntPtr hConsoleOutput, uint mode);
    [DllImport("Kernel32", SetLastError = true)]
    private static extern bool FlushConsoleInputBuffer(IntPtr hConsoleInput);
    [DllImport("kernel32.dll")]
    private static extern bool PeekConsoleInput(IntPtr hConsoleInput, 
        [Out] InputRecord[] lpBuffer,
        uint nLength, out uint lpNumberOfEventsRead
        );

    #endregion Platform Invokes

    /// <summary>
    /// Saves the current input mode, then clears every mode flag. With processed input off, Ctrl+C
    /// reaches the input buffer as an ordinary key event instead of a control signal, which
    /// HasPendingCancelKey relies on. Either failing call throws ApplicationException.
    /// </summary>
    internal ConsoleKeyMonitor()
    {
        inputHandle = GetStdHandle(StdInputHandle);
        if (!GetConsoleMode(inputHandle, out cachedInMode)) 
        {
            throw new ApplicationException("GetConsoleMode failed");
        }

        // clear all input modes, which disables line and echo input
        uint newMode = 0;
        if (!SetConsoleMode(inputHandle, newMode)) 
        {
            throw new ApplicationException("SetConsoleMode failed");
        }
    }

    /// <summary>
    /// Peeks without removing events and returns true at the first key-down that is Escape, or C
    /// with a Ctrl key and no Shift or Alt. If no cancel key is found, the whole input buffer is
    /// flushed so keystrokes don't pile up between polls. A cancel key that is found stays in the
    /// buffer, and a failed peek returns false without flushing.
    /// </summary>
    internal bool HasPendingCancelKey()
    {
        AssertObjectNotDisposed();

        InputRecord[] inputBuffer_ = new InputRecord[1000];
        uint nEvents;

        if (PeekConsoleInput(inputHandle, inputBuffer_, InputBufferSize, out nEvents))
        {
            for (int i = 0; i < nEvents; i++) 
            {
                if (inputBuffer_[i].EventType == KeyDownEvent && inputBuffer_[i].KeyEvent.KeyDown)
                {
                    // Ctrl+C has ControlKeyState 0x0008 and passes; Ctrl+Shift+C adds 0x0010 and
                    // is rejected. Escape, character 27, passes whatever modifiers are held.
                    if (inputBuffer_[i].KeyEvent.UnicodeChar == 27 || 
                        (inputBuffer_[i].KeyEvent.VirtualKeyCode == 67 && // 'C'
                         ((inputBuffer_[i].KeyEvent.ControlKeyState & (LeftCtrlPressed | RightCtrlPressed)) != 0) &&
                         ((inputBuffer_[i].KeyEvent.ControlKeyState & (ShiftPressed | LeftAltPressed | RightAltPressed)) == 0)))
                    {
                        return true;
                    }
                }
            }

            FlushConsoleInputBuffer(inputHandle);
        }
        return false;
    }

    /// <summary>
    /// Restores the saved input mode only on explicit disposal. The IsDisposed check stops a second
    /// Dispose from writing the mode again, while the base call runs every time.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if(!IsDisposed)
        {
            if (disposing)
            {
                SetConsoleMode(inputHandle, cachedInMode);
            }
        }
        base.Dispose(disposing);
    }
}
