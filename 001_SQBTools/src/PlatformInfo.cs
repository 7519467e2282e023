/*
 * Reports whether the operating system is 64-bit, straight from Environment.
 */
using System;

internal static class PlatformInfo
{
    public static bool Is64BitOperatingSystem()
    {
        return Environment.Is64BitOperatingSystem;
    }
}
