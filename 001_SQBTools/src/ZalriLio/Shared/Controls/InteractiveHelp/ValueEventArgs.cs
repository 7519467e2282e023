/*
 * Event data holding one value, set once and read through GetValue.
 */
using System;

namespace ZalriLio.Shared.Controls.InteractiveHelp
{
	internal class ValueEventArgs<T> : EventArgs
	{
		private readonly T value;

		public ValueEventArgs(T value)
		{
			this.value = value;
		}

		public T GetValue()
		{
			return value;
		}
	}
}
