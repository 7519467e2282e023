using System;

/// <summary>
/// The console control signals passed to a SetConsoleCtrlHandler routine (CTRL_*_EVENT).
/// </summary>
internal enum ConsoleCtrlType
{
    CtrlC = 0,
    CtrlBreak = 1,
    CtrlClose = 2,
    CtrlLogoff = 5,
    CtrlShutdown = 6
}
