using System;
using Microsoft.Win32;

/// <summary>
/// Settings stored as the values of one key under HKEY_CURRENT_USER.
/// </summary>
internal class RegistrySettings
{
    private readonly string keyPath;

    public RegistrySettings(string keyPath)
    {
        this.keyPath = keyPath;
    }

    /// <summary>
    /// The names of the key's values; none when the key does not exist or cannot be read.
    /// </summary>
    public string[] GetValueNames()
    {
        try
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, false))
            {
                if (key != null)
                {
                    return key.GetValueNames();
                }
            }
        }
        catch
        {
        }
        return new string[0];
    }
}
