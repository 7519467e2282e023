using System;

/// <summary>
/// Only one value, None, is defined here.
/// </summary>
internal enum ButtonBorder
{
	None
}
