using System;

/// <summary>
/// Gets and sets the exit code of the current process.
/// </summary>
[System.Security.Permissions.StrongNameIdentityPermission(System.Security.Permissions.SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
internal struct ProcessExitCode
{
    /// <summary>
    /// Sets the current process' exit code.
    /// </summary>
    ///   
    /// <remarks>
    /// If the exit code has already been set, then this method has no effect.
    /// This behaviour is to ensure that certain exit codes will never be
    /// overridden.
    /// 
    /// Thread safe.
    /// </remarks>
    public static void SetExitCode(ExitCode exitCode)
    {
        // The lock is taken on the type object, so concurrent callers are serialised.
        lock(typeof(ProcessExitCode))
        {
            // The first non-zero code wins: once 3 is set, a later call with 5 leaves the exit
            // code at 3. Setting 0 changes nothing.
            if (Environment.ExitCode == 0)
            {
                Environment.ExitCode = (int)exitCode;
            }
        }
    }

    /// <summary>
    /// Gets the current process' exit code.
    /// </summary>
    public static ExitCode GetExitCode()
    {
        // The process exit code is cast without checking that it is a defined ExitCode.
        return (ExitCode)Environment.ExitCode;
    }
}
