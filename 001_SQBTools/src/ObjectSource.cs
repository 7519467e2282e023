/*
 * Base for disposable sources that enumerate IRowBinder rows against a TableDefinition2.
 * GetSpecialReader returns its reader unchanged unless a subclass overrides it, and GetTimeoutMs
 * returns DefaultTimeoutMs, 60000.
 */
using System;
using System.Collections.Generic;

internal abstract class ObjectSource : IDisposable
{
	public abstract IEnumerable<IRowBinder> EnumObjects();

	public abstract TableDefinition2 TableDefinition
	{
		get;
	}

	public abstract void Dispose();

	internal static int GetTimeoutMs()
	{
		return ObjectSource.DefaultTimeoutMs;
	}

	internal virtual AbstractDataReader GetSpecialReader(AbstractDataReader reader)
	{
		return reader;
	}

	protected ObjectSource()
	{
	}

	protected static readonly int DefaultTimeoutMs = 60000;
}
