/*
 * Defines a minimal forward-only reader contract (field access by name or ordinal, result-set
 * stepping, closing) plus static helpers that read one named field of the current row as a
 * primitive type. Every helper goes through the private Get. Get turns null or DBNull into an
 * exception or the caller's default, and lets a value through only when its runtime type exactly
 * matches an allowed type.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Runtime.CompilerServices;

using System.Resources;


internal abstract class AbstractDataReader 
{
    public abstract bool Read();

    public abstract int FieldCount { get; }

    public abstract object GetValue( string name);
    public abstract object GetValue(int i );
    /// <summary>
    /// Both indexers are named Item and only forward to the abstract GetValue overloads, so
    /// subclasses implement GetValue alone.
    /// </summary>
    [IndexerName("Item")]
    public object this[string name] { get { return this.GetValue(name); } }
    [IndexerName("Item")]
    public object this[int i] { get { return this.GetValue(i); } }

    public abstract void Close();
    public abstract string GetFieldName(int i);
    public abstract bool NextResult();

	#region inline functions
	/// <summary>
	/// Convenience overload for callers that don't need the resolved type; the out value is
	/// discarded.
	/// </summary>
	private static object Get(AbstractDataReader dr, string fieldName, bool required, object defaultValue, Type [] allowableType)
	{	Type t;
		return Get (dr, fieldName, required, defaultValue, allowableType, out t);
	}
	/// <summary>
	/// A value whose runtime type is not exactly one of allowableType falls back to the default
	/// just as null does; subclasses do not match, except that typeof (object) accepts any value.
	/// </summary>
	private static object Get(AbstractDataReader dr, string fieldName, bool required, object defaultValue, Type [] allowableType, out Type actType)
	{
		object returnValue = dr.GetValue (fieldName);
		// A null reference and DBNull both count as missing; a required field then throws
		// NoNullAllowedException carrying the field name.
		if (returnValue == null || returnValue is DBNull)
		{
			if (required)
				throw new NoNullAllowedException (fieldName + " value is null");
			else
			{
				// actType reports the default's runtime type, or object when the default is null,
				// so callers can branch on it exactly as for a real value.
				actType = defaultValue != null ? defaultValue.GetType () : typeof (object);
				return defaultValue;
			}
		}
		else
		{
			bool passed = false;
			foreach (Type t in allowableType)
			{
				// Exact type comparison: an Int32 value is not accepted where only Int64 is
				// allowed, and it silently falls back to the default.
				if (returnValue.GetType () == t || t == typeof (object))
				{
					passed = true;
					break;
				}
			}

			if (!passed) 
			{
				actType = defaultValue != null ? defaultValue.GetType () : typeof (object);
				return defaultValue;
			}
			else 
			{
				actType = returnValue.GetType ();
				return returnValue;
			}
		}
	}    

	public static char GetChar (AbstractDataReader dr, string fieldName, bool required, char defaultValue) 
	{
		// Passing "" as the default folds null, DBNull and non-string values into the empty-string
		// test below, together with a real empty string; all of them yield defaultValue, otherwise
		// the first character is returned.
		string number = (string)Get(dr, fieldName, required, "", new Type [] {typeof (string)});
		if (number == "")
			return defaultValue;

		return number[0];
	}

	public static int GetInt32 (AbstractDataReader dr, string fieldName, bool required, int defaultValue) 
	{
		Type t;
		// t tells which integer width came back; the fallback resolves to Int32 because
		// defaultValue is boxed as int.
		object o = Get (dr, fieldName, required, defaultValue, new Type [] {typeof (Int16), typeof (Int32), typeof (Int64)}, out t);

		if (t == typeof (Int32))
			return (int)o;
		// checked makes an Int64 outside the Int32 range, e.g. 3000000000, throw OverflowException
		// instead of wrapping.
		if (t == typeof (Int64))
			return checked ((int)(long)o);
		else if (t == typeof (Int16))
			return (Int16)o;
		return defaultValue;
	}
	public static byte GetByte (AbstractDataReader dr, string fieldName, bool required, byte defaultValue) 
	{
		// The default is boxed as byte, so the unboxing cast succeeds for a real byte and for the
		// fallback alike.
		return (byte) Get (dr, fieldName, required, defaultValue, new Type [] {typeof (byte)});
	}

	public static string GetString2 (AbstractDataReader dr, string fieldName, bool required, string defaultValue) 
	{
		return (string) Get (dr, fieldName, required, defaultValue, new Type [] {typeof (string)});
	}

	public static bool GetBoolean (AbstractDataReader dr, string fieldName, bool required, bool defaultValue) 
	{
		return (bool) Get (dr, fieldName, required, defaultValue, new Type [] {typeof (bool)});
	}
	public static object GetObject (AbstractDataReader dr, string fieldName, bool required, object defaultValue) 
	{
		return Get (dr, fieldName, required, defaultValue, new Type [] {typeof (object)});
	}

	public static byte [] GetByteArray (AbstractDataReader dr, string fieldName, bool required, byte [] defaultValue) 
	{
		return (byte []) Get (dr, fieldName, required, defaultValue, new Type [] {typeof (byte [])});
	}

	#endregion

	
	#region IDataReader Members
	public abstract SqlDecimal GetSqlDecimal(int i);

	public abstract long GetBytes(int i, Int64 dataIndex, byte[] buffer, int bufferIndex, int length);
	#endregion

}
