/*
 * Turns object sources into forward-only readers and layers value conversion over them.
 * BindingDataReader walks an ObjectSource's rows, asking each IRowBinder to fill a name-to-value
 * dictionary, and ColumnTypeReader wraps it to normalise nulls and pass values with each column's
 * declared DataType to Ensure. TypeConvertingReader converts selected columns to the CLR type
 * named by a companion id column. SqlQueryEnumerable runs the SQL of a QueryBase, such as
 * ObjectsTableDefinition or DefinitionTableDefinition, and yields ReaderSnapshot rows. Read must
 * succeed before values are read, and Close releases the source at the bottom of the chain.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

using System.Collections.Generic;
using System.Collections;

/// <summary>
/// concrete class that combines enumeration of objects with a descriptive dictionary
/// </summary>
internal sealed class BindingDataReader : AbstractDataReader
{
	private readonly TableDefinition2 tabDef;
	private readonly IEnumerator<IRowBinder> tabEnum;
	private IRowBinder curTabResult;
	
	/// <summary>
	/// Holds the current row's values by column name; the same dictionary is handed to every row's
	/// Bind and is what GetValue reads, so it reflects the row last accepted by Read.
	/// </summary>
	private readonly IDictionary <string, object> readerFields;
	private readonly ObjectSource queryer;

    private BindingDataReader (ObjectSource queryer) 
	{
		this.queryer = queryer;
		this.tabDef = queryer.TableDefinition;
		// The enumerator is taken once here, so one BindingDataReader walks the source's rows a
		// single time.
		this.tabEnum = queryer.EnumObjects().GetEnumerator();
		this.readerFields = new Dictionary <string, object>(tabDef.Count);
	}

	internal static AbstractDataReader Create(ObjectSource queryer) 
	{
		return new BindingDataReader (queryer);
	}

	public override int FieldCount { get { return tabDef.Count; } }
	public override string GetFieldName (int i) { return tabDef [i].Name; }

	public override bool Read()
	{ 
        while (tabEnum.MoveNext())
        {
            curTabResult = tabEnum.Current;
            // Rows whose Bind returns false are skipped; Read returns false only once the
            // enumeration is exhausted.
            if (curTabResult.Bind (tabDef, readerFields))
                return true;
        }
		return false;
	}
    /// <summary>
    /// Bound objects form a single result set, so there is no next one.
    /// </summary>
    public override bool NextResult()
    {
        return false;
    }

	public override object GetValue( string name) 
	{	if (readerFields.ContainsKey(name))
			return readerFields[name];

		// Unlike DataReaderWrapper, an unknown name throws IndexOutOfRangeException rather than
		// returning null.
		throw new IndexOutOfRangeException ("Can't find element " + name);
	}
	public override object GetValue (int i) 
	{
		// Ordinal i means the i-th ColumnDefinition2 of the table definition, resolved to its
		// name.
		return GetValue (tabDef [i].Name);
	} 

	public override void Close() 
	{
		// Disposes the source first, then the row enumerator.
		this.queryer.Dispose ();
		this.tabEnum.Dispose();
	}
	#region IDataReader Members

    public override SqlDecimal GetSqlDecimal(int i)
    {
        // Types are matched exactly: only Int64, Double and Int32 convert, and anything else, such
        // as Decimal or Int16, gives SqlDecimal.Null just like a null value.
        object o = GetValue(tabDef[i].Name);
        if (o == null || o is DBNull)
            return SqlDecimal.Null;
        if (o.GetType() == typeof(Int64))
            return new SqlDecimal((Int64)o);
        if (o.GetType() == typeof(Double))
            return new SqlDecimal((Double)o);
        if (o.GetType() == typeof(int))
            return new SqlDecimal((int)o);
        return SqlDecimal.Null;
    }

	public override long GetBytes(int i, long dataIndex, byte[] buffer, int bufferIndex, int length)
	{
		if (buffer == null || length == 0)
			return 0;
		object o = GetValue (i);
		if (o is byte [])
		{
			byte [] bytes = (byte [])o;
			// Length is clamped first to what remains after dataIndex and then to the room left in
			// buffer. E.g. a 10-byte value, dataIndex 4, length 8, 5-byte buffer at bufferIndex 0:
			// length drops to 6, then to 5, bytes 4..8 are copied and 5 is returned. Non-array
			// values give 0.
			if (length + dataIndex > bytes.Length)
				length = (int)(bytes.Length - dataIndex);
			if (buffer.Length - bufferIndex < length)
				length = buffer.Length - bufferIndex;

			for (int x = (int)bufferIndex, y = (int)dataIndex; x < bufferIndex + length; x++, y++)
			{
				buffer [x] = bytes [y];
			}
			return length;
		}
		return 0;

	}
	#endregion
}

/// <summary>
/// transform an existing reader into one that converts the values of some columns to the type named in a companion column
/// </summary>
internal sealed class TypeConvertingReader : AbstractDataReader 
{
	private readonly AbstractDataReader sourceData;
	private readonly Dictionary <string, string> componentTypes;
	private readonly TypeMapperBase typeMapper;

    private TypeConvertingReader (AbstractDataReader reader, string [] paramsColumns, string [] typeColumns, TypeMapperBase typeMapper) 
	{
		this.sourceData = reader;

		this.componentTypes = new Dictionary <string, string> (typeColumns.Length);
		// Parameter column i is paired with type column i; a repeated parameter column makes
		// Dictionary.Add throw ArgumentException.
		for (int i = 0; i < paramsColumns.Length; i++)
		{
			componentTypes.Add (paramsColumns [i], typeColumns [i]);
		}
		this.typeMapper = typeMapper;
	}

	public override int FieldCount { get {return sourceData.FieldCount;} }
	public override string GetFieldName (int i) {return sourceData.GetFieldName (i);}

    internal static AbstractDataReader Create(AbstractDataReader reader, string[] parametersColumns, string[] typesColumns, TypeMapperBase typeMapper)
    {
        return new TypeConvertingReader(reader, parametersColumns, typesColumns, typeMapper);
    }

    /// <summary>
    /// Only values read by name are converted; GetValue(int) below passes values through untouched.
    /// </summary>
    public override object GetValue(string name)
	{
        string typeColumnName;

		if (componentTypes.TryGetValue (name, out typeColumnName))
		{
			object o = sourceData.GetValue (name);
			if (o is DBNull) // an object of a specified type, but could be null, handle it here
				return o;

			// The companion column must hold a boxed int, because it is unboxed rather than
			// converted; an id of -1 makes the value null.
			int id = (int)sourceData.GetValue (typeColumnName);
			if (id == -1)
				return null;

			// The mapper turns the stored id into the CLR type that the steps below convert to.
			Type t = typeMapper.GetType (id);

			// A byte array stays as is when byte[] is wanted and becomes a Guid when Guid is
			// wanted (the Guid constructor needs exactly 16 bytes); any other byte array is
			// decoded as UTF-8 text before conversion.
			if (t == typeof (byte[]) && o.GetType () == typeof (byte []))
				return o;
			if (t == typeof (Guid) && o.GetType () == typeof (byte []))
				return new Guid ((byte [])o);
			if (o.GetType () == typeof (byte []))
			{
				o = new System.Text.UTF8Encoding ().GetString ((byte []) o); // serialized catalog will send up strings as blobs
			}
			// A string headed for bool goes through int first, so "1" gives true and "0" false; if
			// that fails, e.g. for "True", the exception is swallowed and the plain ChangeType
			// below parses the text.
			if (o.GetType () == typeof (string) && t == typeof (bool))
			{	try 
			{
				return System.Convert.ChangeType (System.Convert.ChangeType (o, typeof (int)), t);
			}
			catch (Exception e) // don't handle exception, since the ChangeType could work flawlessly
			{
				// OutOfMemoryException is rethrown; every other failure falls through to the final
				// conversion.
				if (e is OutOfMemoryException) throw;
			}
			}
			// Any remaining pair goes through Convert.ChangeType, which throws
			// InvalidCastException or FormatException when it cannot convert.
			return System.Convert.ChangeType (o, t);
		}

		// not calculated values, so just pass through as is	  
		return sourceData.GetValue (name);
	}
	public override object GetValue (int i) 
	{
		return sourceData.GetValue (i);
	}

	public override bool Read()
	{
		return sourceData.Read ();
	}
    public override bool NextResult()
    {
        return sourceData.NextResult();
    }

	public override void Close()
	{
		sourceData.Close ();
	}

	#region IDataReader Members

    public override SqlDecimal GetSqlDecimal(int i)
    {
        return this.sourceData.GetSqlDecimal(i);
    }

	public override long GetBytes(int i, long dataIndex, byte[] buffer, int bufferIndex, int length)
	{
		return sourceData.GetBytes (i, dataIndex, buffer, bufferIndex, length);
	}
	#endregion

}

/// <summary>
/// ctor with vanilla(ish) constructor arguments, we just match up the column names to the display components handle the rest
/// </summary>
internal sealed partial class ColumnTypeReader : AbstractDataReader
{
    /// <summary>
    /// Pairs each column ordinal with its definition; consulted only by FindType to look up the
    /// declared DataType.
    /// </summary>
    private readonly IList<TableDefinition2.IndexedColumn> unsafeTabComp;
    // derived provides the values
    private readonly AbstractDataReader derived;

    private ColumnTypeReader(IList<TableDefinition2.IndexedColumn> unsafeTabComp, AbstractDataReader reader)
    {
        this.unsafeTabComp = unsafeTabComp;
        this.derived = reader;
    }

    internal static AbstractDataReader Create (IList<TableDefinition2.IndexedColumn> unsafeTabComp, AbstractDataReader reader)
    {
        return new ColumnTypeReader (unsafeTabComp, reader);
    }

    /// <summary>
    /// Row, field and result-set movement are delegated unchanged; only the GetValue overloads
    /// transform values.
    /// </summary>
    public override bool Read()
    {
        return derived.Read();
    }
    public override int FieldCount
    {
        get
        {
            return derived.FieldCount;
        }
    }
    public override string GetFieldName(int i)
    {
        return derived.GetFieldName(i);
    }
    public override bool NextResult()
    {
        return derived.NextResult();
    }
    public override void Close()
    {
        derived.Close();
    }

    #region IDataReader Members
    public override SqlDecimal GetSqlDecimal(int i)
    {
        return derived.GetSqlDecimal(i);
    }
    public override long GetBytes(Int32 i, Int64 dataIndex, byte[] buffer, Int32 bufferIndex, Int32 length)
    {
        return derived.GetBytes(i, dataIndex, buffer, bufferIndex, length);
    }

    public override object GetValue(string name)
    {
        object o = derived.GetValue(name);
        // null and DBNull both come back as DBNull.Value, giving callers one null representation;
        // other values go to Ensure with the column's declared DataType.
        if (o == null || o.GetType() == typeof(DBNull))
            return DBNull.Value;
        DataType dataType = FindType(name);
        return Ensure(o, dataType);
    }
    public override object GetValue(int i)
    {
        object o = derived.GetValue(i);
        if (o == null || o.GetType() == typeof(DBNull))
            return DBNull.Value;

        DataType dataType = FindType(i);
        return Ensure(o, dataType);
    }
    /// <summary>
    /// Linear search by name; a name missing from the definition gives (DataType)(-1), which is
    /// passed on to Ensure as is.
    /// </summary>
    private DataType FindType(string name)
    {
        foreach (TableDefinition2.IndexedColumn ordinalLookup in this.unsafeTabComp)
        {
            if (ordinalLookup.Column.Name == name)
                return ordinalLookup.Column.Type;
        }
        return (DataType)(-1);
    }

    /// <summary>
    /// Same lookup, keyed on the ordinal stored in IndexedColumn rather than on list position.
    /// </summary>
    private DataType FindType(int i)
    {
        foreach (TableDefinition2.IndexedColumn ordinalLookup in this.unsafeTabComp)
        {
            if (ordinalLookup.Index == i)
                return ordinalLookup.Column.Type;
        }
        return (DataType)(-1);
    }

    /// <summary>
    /// Wider integers keep only their low 16 bits: 70000 &amp; 0xFFFF is 4464, while 40000 survives
    /// the mask but casts to -25536 under unchecked arithmetic. Unsupported types give 0.
    /// </summary>
    private static Int16 ToInt16(object o)
    {
        if (o.GetType() == typeof(Int16))
            return (Int16)o;
        if (o.GetType() == typeof(Int32))
            return (Int16)((Int32)o & 0xFFFF);
        if (o.GetType() == typeof(Int64))
            return (Int16)((Int64)o & 0xFFFF);
        return 0;
    }
    /// <summary>
    /// Only Double and Single are accepted; integer values give 0, not their numeric value.
    /// </summary>
    private static Double ToDouble(object o)
    {
        if (o.GetType() == typeof(Double))
            return (Double)o;
        if (o.GetType() == typeof(Single))
            return Convert.ToDouble((Single)o);
        return (Double)0;
    }
    private static string ToString(object o)
    {
        if (o.GetType() == typeof(string))
            return (string)o;
        if (o.GetType() == typeof(byte[]))
            return TextEncoding.DecodeAsciiOrLatin1((byte[])o);
        return "";
    }
    /// <summary>
    /// Integer types convert as nonzero to true; any other type, strings included, gives false.
    /// </summary>
    private static bool ToBool(object o)
    {
        if (o.GetType() == typeof(bool))
            return (bool)o;
        if (o.GetType() == typeof(Int64) || o.GetType() == typeof(Int32) || o.GetType() == typeof(Int16) || o.GetType() == typeof(byte))
            return Convert.ToBoolean(o);
        return false;
    }
    /// <summary>
    /// Strings are parsed with DateTime.Parse under the current culture and throw FormatException
    /// when unparsable; other types give DateTime.MinValue.
    /// </summary>
    private static DateTime ToDateTime(Object o)
    {
        if (o.GetType() == typeof(DateTime))
            return (DateTime)o;
        else if (o.GetType() == typeof(string))
            return DateTime.Parse((string)o);
        return DateTime.MinValue;
    }

    /// <summary>
    /// A byte[] converts only when it is 16 bytes long; the Guid constructor throws
    /// ArgumentException otherwise.
    /// </summary>
    private static Guid ToGuid(object o)
    {
        if (o.GetType() == typeof(Guid))
            return (Guid)o;
        else if (o.GetType() == typeof(byte[]))
            return new Guid((byte[])o);
        return Guid.Empty;
    }

    /// <summary>
    /// Int64 keeps its low 32 bits: 5000000000 &amp; 0xFFFFFFFF is 705032704.
    /// </summary>
    private static Int32 ToInt(object o)
    {
        if (o.GetType() == typeof(Int32) || o.GetType() == typeof(byte) || o.GetType() == typeof(Int16))
            return Convert.ToInt32(o);
        if (o.GetType() == typeof(Int64))
            return (Int32)((Int64)o & 0xFFFFFFFF);
        return (Int32)0;
    }
    /// <summary>
    /// Int32 and Int64 keep their low 8 bits, so 300 becomes 44.
    /// </summary>
    private static object ToByte(object o)
    {
        if (o.GetType() == typeof(byte))
            return (byte)o;
        if (o.GetType() == typeof(Int32))
            return (byte)((Int32)o & 0xFF);
        if (o.GetType() == typeof(Int64))
            return (byte)((Int64)o & 0xFF);
        return 0;
    }
    #endregion
}

/// <summary>
/// enumerates the objects of a collection
/// </summary>
internal class ObjectListEnumerator : IEnumerator<IRowBinder>
{
	private readonly ObjectCollectionBase set;
	internal ObjectListEnumerator (ObjectCollectionBase set)
	{
		this.set = set;
		// Count is captured once, so items added to the collection afterwards are not enumerated.
		this.count = set.Count;
		Reset ();
	}

	private readonly int count;
	private int index = -1;

	#region IEnumerator Members

	public bool MoveNext ()
	{
		index++;
		return index < count;
	}

	public void Dispose ()
	{
	}

	public void Reset ()
	{
		index = -1;
	}

	public IRowBinder Current
	{
		// Before the first MoveNext or past the end, an IndexOutOfRangeException from the
		// collection's indexer surfaces as InvalidOperationException, as IEnumerator callers
		// expect.
		get {try {return set [index];} catch (IndexOutOfRangeException){throw new InvalidOperationException();}}
	}
	object System.Collections.IEnumerator.Current
	{
		get {try {return set [index];} catch (IndexOutOfRangeException){throw new InvalidOperationException();}}
	}
	#endregion
}

/// <summary>
/// an object source that holds a single object
/// </summary>
internal abstract class SingleObjectEnumerable : ObjectSource, IEnumerator<IRowBinder>, ObjectCollectionBase, IEnumerable<IRowBinder>
{
	private readonly ValueProvider obj;
	private int index = -1;

	protected SingleObjectEnumerable (ValueProvider obj)
	{
		this.obj = obj;
	}

	public bool MoveNext ()
	{
		// index goes from -1 to 0 on the first call, so exactly one row is produced; later calls
		// keep returning false.
		return ++index < 1;
	}

	public void Reset ()
	{
		index = -1;
	}

	public override void Dispose ()
	{
	}

	public IRowBinder Current
	{
		get {try {return this [index];} catch (IndexOutOfRangeException){throw new InvalidOperationException();}}
	}
	object System.Collections.IEnumerator.Current
	{
		get {try {return this [index];} catch (IndexOutOfRangeException){throw new InvalidOperationException();}}
	}

	public IEnumerator<IRowBinder> GetEnumerator ()
	{
		// The object is its own enumerator and GetEnumerator does not reset index, so a second
		// enumeration yields nothing unless Reset is called first.
		return this;
	}

	IEnumerator IEnumerable.GetEnumerator ()
	{
		return this;
	}

	public int Count
	{
		get {return 1;}
	}

	public override IEnumerable<IRowBinder> EnumObjects ()
	{
		return this;
	}

	public IRowBinder this [int i]
	{
		get
		{
			// Only indices above zero throw; index 0 maps to the held object.
			if (i > 0)
				throw new IndexOutOfRangeException ();
			return this.obj;
		}
	}
}

/// <summary>
/// holds a piece of text
/// </summary>
internal sealed class TextHolder
{
	private string text;

	public string Text
	{
		get {return text;}
		set {text = value;}
	}
}

/// <summary>
/// a reader without any rows or columns
/// </summary>
internal class EmptyDataReader : AbstractDataReader
{
	private EmptyDataReader ()
	{
	}

	/// <summary>
	/// Read is always false, so no row is ever current; the value methods return null, empty or
	/// zero regardless of input.
	/// </summary>
	public override bool Read ()
	{
		return false;
	}

	public override int FieldCount
	{
		get {return 0;}
	}

	public override string GetFieldName (int i)
	{
		return "";
	}

	public override object GetValue (string name)
	{
		return null;
	}

	public override object GetValue (int i)
	{
		return null;
	}

	public override SqlDecimal GetSqlDecimal (int i)
	{
		return SqlDecimal.Null;
	}

	public override long GetBytes (int i, long dataIndex, byte[] buffer, int bufferIndex, int length)
	{
		return 0;
	}

	public override void Close ()
	{
	}

	public override bool NextResult ()
	{
		return false;
	}

	internal static AbstractDataReader Create ()
	{
		return new EmptyDataReader ();
	}
}

/// <summary>
/// wraps an open data reader and the command that produced it
/// </summary>
internal class DataReaderWrapper : AbstractDataReader
{
	private readonly IDataReader reader;
	private readonly IDbCommand command;

	protected DataReaderWrapper (IDbCommand command, IDataReader reader)
	{
		// reader may be null; most members check for that and then act like an empty reader.
		this.reader = reader;
		this.command = command;
	}

	public override int FieldCount
	{
		get
		{
			if (reader == null)
				return 0;
			return reader.FieldCount;
		}
	}

	internal static AbstractDataReader Create (IDbCommand command, IDataReader reader)
	{
		return new DataReaderWrapper (command, reader);
	}

	public override bool Read ()
	{
		if (reader == null)
			return false;
		return reader.Read ();
	}

	public override object GetValue (string name)
	{
		if (reader == null)
			return null;
		return reader [name];
	}

	public override object GetValue (int i)
	{
		if (reader == null)
			return null;
		return reader [i];
	}

	public override string GetFieldName (int i)
	{
		// Out-of-range ordinals give an empty name instead of throwing.
		if (i < 0 || i >= FieldCount)
			return "";
		if (reader == null)
			return "";
		return reader.GetName (i);
	}

	public override SqlDecimal GetSqlDecimal (int i)
	{
		if (reader == null)
			return SqlDecimal.Null;
		// A SqlDataReader supplies the exact SqlDecimal; other providers are read through
		// GetInt64, so the column must be integral there.
		if (reader is SqlDataReader)
			return ((SqlDataReader)reader).GetSqlDecimal (i);
		return new SqlDecimal (reader.GetInt64 (i));
	}

	public override long GetBytes (int i, long dataIndex, byte[] buffer, int bufferIndex, int length)
	{
		if (reader == null)
			return 0;
		return reader.GetBytes (i, dataIndex, buffer, bufferIndex, length);
	}

	public override void Close ()
	{
		// Closes the reader before disposing the command that produced it.
		if (reader != null)
			reader.Close ();
		if (command != null)
			command.Dispose ();
	}

	public override bool NextResult ()
	{
		return reader.NextResult ();
	}
}

/// <summary>
/// a row of values copied from a reader, so that it can be bound after the reader has moved on
/// </summary>
internal class ReaderSnapshot : ValueBinder
{
	private readonly object [] temp; // the variables that we hoist from an underlying sql data reader, so we don't have to have the DR open

	internal ReaderSnapshot (AbstractDataReader dr)
	{
		temp = new object [dr.FieldCount];
		// Copies every field by ordinal while the reader is on the row, so the snapshot stays
		// valid after Read advances.
		for (int i = 0; i < temp.Length; i++)
			temp[i] = dr[i];

	}

	public override object GetValue (string propertyName, TableDefinition2 tblDefn, out bool saveMe)
	{
		saveMe = true;
		int i;
		// The name is mapped to an ordinal through ColumnIndexes, which SqlQueryEnumerable builds
		// from the reader before taking snapshots; an unknown name gives null.
		if (!tblDefn.ColumnIndexes.TryGetValue (propertyName, out i))
			return null;

		return temp [i];
	}
}

/// <summary>
/// open data reader that uses assorted generators to figure out the actual content to send back to downstream clients
/// </summary>
internal class SqlQueryEnumerable : ObjectSource 
{
	private readonly QueryBase queryer;
	private readonly DatabaseContext backupViews;
	/// <summary>
	/// Kept in a field so Dispose can close the reader when enumeration stops early.
	/// </summary>
	private AbstractDataReader drInternalRead;

	/// <summary>
	/// ctor
	/// </summary>
	/// <param name="backupViews">obtain the dataviews from somewhere</param>
	/// <param name="simplePop">the SQL we use to iterate through the objects we have to create ColumnDefinition2 values for</param>
	internal SqlQueryEnumerable (DatabaseContext backupViews, QueryBase simplePop)
	{
		if (simplePop == null)
			throw new ArgumentNullException ();
		this.queryer = simplePop;
		this.backupViews = backupViews;
	}
	
	// intercept getting a value, so that we can treat SQL that we generate for stored procedures/views/etc in a special way.
	internal override AbstractDataReader GetSpecialReader (AbstractDataReader reader)
	{
		// we need to get the property values of the objects being returned from sysproperties, so we wrap them in another reader
		if (this.queryer is PropertyQuery)
			return ((PropertyQuery)this.queryer).GetSpecialReader (reader);
		return reader;
	}
	public override void Dispose ()
	{
	    // Nothing is open when the field is null; clearing it after closing makes a second Dispose
	    // a no-op.
	    if (drInternalRead == null) return;

	    drInternalRead.Close();
	    drInternalRead = null;
	}

	/// <summary>
	/// Iterator: none of the body runs until the first MoveNext, so the command executes only then.
	/// </summary>
	public override IEnumerable<IRowBinder> EnumObjects ()
	{
        if (this.backupViews.State != ConnectionState.Open)
        {
            // With a closed connection no rows are produced and the query is not run.
            yield break;
        }

		IDbCommand command = this.backupViews.CreateCommand();

		command.CommandText = this.queryer.Sql;
		// Queries aimed at a single object get its id bound as @objectId.
		IObjectIdQuery byId = this.queryer as IObjectIdQuery;
		if (byId != null)
		{
			DataStoreBase.AddParameter(command, "@objectId", byId.ObjectId);
		}
		command.CommandTimeout = DefaultTimeoutMs;

		// The wrapper owns the command, so closing the reader also disposes the command.
		drInternalRead = DataReaderWrapper.Create (command, command.ExecuteReader ());

		do
		{
		    // BuildIndexFromReader builds the map only when none exists, so later result sets
		    // reuse the first set's name-to-ordinal map.
		    TableDefinition.BuildIndexFromReader(drInternalRead);
			while (drInternalRead.Read ())
			{
				// Each row is copied before yielding because the underlying reader moves on at the
				// next Read.
				yield return new ReaderSnapshot (drInternalRead);
			}

		} while (drInternalRead.NextResult ());

		// Reached only when the caller enumerates to the end; otherwise closing is left to
		// Dispose, which BindingDataReader.Close calls.
		drInternalRead.Close ();
		drInternalRead = null;
	}

	// column defs are stored in SimplePop
	public override TableDefinition2 TableDefinition {get {return this.queryer.TableDefinition;}}
}

/// <summary>
/// ctor with a 'hand computed' value i.e. doesn't come from underlying database column directly
/// </summary>
internal sealed class ViewIdValueGetter : ColumnDefinition2.IColumnValueGetter 
{
	private readonly DatabaseContext backupViews;
	private readonly string calcColumnName;

	internal ViewIdValueGetter (string name, DatabaseContext backupViews)
	{
		this.calcColumnName = name;
		this.backupViews = backupViews;	// backup view is used to read view definitions
        }

    #region IGetValue Members
    object ColumnDefinition2.IColumnValueGetter.GetValue(ColumnDefinition2 tdc, object[] args, out bool saveMe)
	{
		saveMe = true;
		// Answers only for the column it was created for; other columns, and a DBNull first source
		// value, give null. The first source value is the view id passed to GetViewDefinition.
		if (tdc.Name == this.calcColumnName)
		{
			if (args [0] == DBNull.Value)
				return null;

			int id = System.Convert.ToInt32(args [0]);
			return this.backupViews.GetViewDefinition(id);
		}
		return null;
	}
	#endregion
}

/// <summary>
/// query listing the objects of a database together with their schema and type
/// </summary>
internal sealed partial class ObjectsTableDefinition : QueryBase
{
	private readonly DatabaseContext backupViews;
	private TableDefinition2 tableDefinition;

	internal ObjectsTableDefinition (DatabaseContext backupViews)
	{
		this.backupViews = backupViews;
	}

	/// <summary>
	/// SQL to list objects from the system tables
	/// </summary>
	private string LegacySql
	{
		get
		{
			// Views are looked up by numeric id in the context, and their table names are
			// formatted into the query text.
			ViewInfo users = this.backupViews.GetView(2);
			ViewInfo objects = this.backupViews.GetView(1);
			ViewInfo types = this.backupViews.GetView(13);

			// Selects parentless objects mapped to integer type codes by the CASE, plus user types
			// with object_id -1; the four output names match the columns defined in
			// TableDefinition.
			return String.Format (@"SELECT 
                               o.name AS name,
                               os.name AS schema_name,
                               o.id AS object_id,
                               (CASE o.xtype 
                                    WHEN 'P ' THEN 1 
                                    WHEN 'V ' THEN 2
                                    WHEN 'R ' THEN 5
                                    WHEN 'AF' THEN 6
                                    WHEN 'FN' THEN 6
                                    WHEN 'IF' THEN 6
                                    WHEN 'IS' THEN 6
                                    WHEN 'TF' THEN 6
                                    WHEN 'D ' THEN 7
                                    WHEN 'U ' THEN 8
                                END) AS type
                        FROM {0} o
                        LEFT JOIN {1} os ON o.uid = os.uid
                        WHERE o.xtype IN ('P ','V ','R ','AF','FN','IF','IS','TF','D ','U ')
                        AND o.parent_obj = 0
                        UNION ALL
                        SELECT 
                               t.name AS name,
                               os.name AS schema_name,
                               -1 AS object_id,
                               3 AS type
                        FROM {2} t
                        LEFT JOIN {1} os ON t.uid = os.uid
                        WHERE t.usertype>256 
                        ", objects.TableName, users.TableName, types.TableName);
		}
	}

	/// <summary>
	/// SQL to list objects from the catalog views
	/// </summary>
	private string CatalogSql
	{
		get
		{
			ViewInfo schemas = this.backupViews.GetView(7);
			ViewInfo objects = this.backupViews.GetView(14);
			ViewInfo types = this.backupViews.GetView(29);
			ViewInfo xmlCollections = this.backupViews.GetView(5);

			// Same shape as LegacySql, with two further branches: XML schema collections, and
			// schemas not in the excluded name list, the latter with an empty schema_name and
			// object_id -1.
			return String.Format (@"SELECT 
                               o.name AS name,
                               os.name AS schema_name,
                               o.object_id AS object_id,
                               (CASE o.type 
                                    WHEN 'P ' THEN 1 
                                    WHEN 'V ' THEN 2
                                    WHEN 'R ' THEN 5
                                    WHEN 'AF' THEN 6
                                    WHEN 'FN' THEN 6
                                    WHEN 'IF' THEN 6
                                    WHEN 'IS' THEN 6
                                    WHEN 'TF' THEN 6
                                    WHEN 'D ' THEN 7
                                    WHEN 'U ' THEN 8
                                END) AS type
                        FROM {0} o
                        LEFT JOIN {1} os ON o.schema_id = os.schema_id
                        WHERE o.type IN ('P ','V ','R ','AF','FN','IF','IS','TF','D ','U ')
                        AND o.parent_object_id = 0
                        UNION ALL
                        SELECT 
                               t.name AS name,
                               os.name AS schema_name,
                               -1 AS object_id,
                               3 AS type
                        FROM {2} t
                        LEFT JOIN {1} os ON t.schema_id = os.schema_id
                        WHERE t.is_user_defined=1 AND t.is_assembly_type=0
                        UNION ALL
                        SELECT 
                               x.name AS name,
                               xs.name AS schema_name,
                               x.xml_collection_id AS object_id,
                               10 AS type
                        FROM {3} x
                        LEFT JOIN {1} xs ON x.schema_id = xs.schema_id
                        WHERE x.xml_collection_id>65535
                        UNION ALL
                        SELECT 
                                s.name AS name,
                                '' AS schema_name,
                                -1 AS object_id,
                                11 AS Type
                        FROM {1} s
                        WHERE s.name NOT IN ('dbo','guest','INFORMATION_SCHEMA','sys',
                        'db_owner','db_accessadmin','db_securityadmin','db_ddladmin','db_backupoperator',
                        'db_datareader','db_datawriter','db_denydatareader','db_denydatawriter')
                        ", objects.TableName, schemas.TableName, types.TableName, xmlCollections.TableName);
		}
	}

	/// <summary>
	/// The query for the backup's catalog version.
	/// </summary>
	string QueryBase.Sql
	{
		// DbVersion.Sql2000 selects the system-table query; every other version uses the
		// catalog-view query.
		get { return backupViews.Version == DbVersion.Sql2000 ? LegacySql : CatalogSql; }
	}

	/// <summary>
	/// collection of table component objects, for this query type
	/// </summary>
	TableDefinition2 QueryBase.TableDefinition
	{
		get
		{
			// Built once on first use and cached; each column reads the result column of the same
			// name.
			if (tableDefinition == null)
			{
				tableDefinition = new TableDefinition2();
				tableDefinition.Add (new ColumnDefinition2 ("name", DataType.Text, 128, "name"));
				tableDefinition.Add (new ColumnDefinition2 ("schema_name", DataType.Text, 128, "schema_name"));
				tableDefinition.Add (new ColumnDefinition2 ("object_id", DataType.Integer, 0, "object_id"));
				tableDefinition.Add (new ColumnDefinition2 ("type", DataType.Integer, 0, "type"));
			}
			return tableDefinition;
		}
	}
}

/// <summary>
/// general purpose implementation of a querier
/// </summary>
internal sealed partial class DefinitionTableDefinition : QueryBase
{
	private readonly DatabaseContext backupViews;
	private TableDefinition2 tableDefinition;
	private readonly int defaultID;

	/// <summary>
	/// constructor with all context information
	/// </summary>
	/// <param name="backupViews">dbcontext</param>
	/// <param name="defaultID">object ID from which value should be sought</param>
	internal DefinitionTableDefinition (DatabaseContext backupViews, int defaultID)
	{
		this.backupViews = backupViews;
		// defaultID is an int and is formatted into the SQL text directly rather than bound as a
		// parameter.
		this.defaultID = defaultID;
	}

	/// <summary>
    /// SQL to get definition of objects we are interested in
	/// </summary>
	private string LegacySql
	{
		get
		{
			ViewInfo extraInformation = this.backupViews.GetView(3);

			return String.Format (@"SELECT 
                               c.text AS Definition
                        FROM {0} c
                        WHERE c.id = {1}", extraInformation.TableName, defaultID);
		}
	}

    /// <summary>
    /// SQL to get definition of objects we are interested in, from the catalog views
    /// </summary>
    private string CatalogSql
    {
        get
        {
            ViewInfo extraInformation = this.backupViews.GetView(52);

            return String.Format(@"SELECT 
                               d.definition AS Definition
                        FROM {0} d
                        WHERE d.object_id = {1}", extraInformation.TableName, defaultID);
        }
    }

	/// <summary>
	/// The query for the backup's catalog version.
	/// </summary>
	string QueryBase.Sql
	{
		// Same version switch as ObjectsTableDefinition: system tables for DbVersion.Sql2000,
		// catalog views otherwise.
		get { return backupViews.Version == DbVersion.Sql2000 ? LegacySql : CatalogSql; }
	}

	/// <summary>
	/// collection of table component objects, for this query type
	/// </summary>
	TableDefinition2 QueryBase.TableDefinition
	{ get { if (tableDefinition == null) {tableDefinition = new TableDefinition2(); tableDefinition.Add (new ColumnDefinition2 ("Definition", DataType.Text, 1000, "Definition"));}; return tableDefinition;}
	}

	
}
