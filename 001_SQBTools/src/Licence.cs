using System;
using Microsoft.Win32;

/// <summary>
/// The product's licence record: the serial number stored for the current user when the product
/// was activated. Activation itself needs the vendor's licensing service, which this program does
/// not contain, so no record is ever written here and a serial number typed in is not accepted.
/// This record is a stand-in for that service: it always refuses, whatever the registry holds.
/// </summary>
internal class Licence
{
	private const string SerialNumberValue = "SerialNumber";
	private readonly string registryKey;

	public Licence(string registryKey)
	{
		this.registryKey = registryKey;
	}

	/// <summary>
	/// The stored serial number; null when the product has not been activated or the record
	/// cannot be read.
	/// </summary>
	public string SerialNumber
	{
		get
		{
			try
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryKey))
				{
					return key == null ? null : key.GetValue(SerialNumberValue) as string;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}

	/// <summary>
	/// True when the product has been activated on this machine; no serial number can be
	/// confirmed without the licensing service, so never.
	/// </summary>
	public bool Exists()
	{
		return false;
	}
}
