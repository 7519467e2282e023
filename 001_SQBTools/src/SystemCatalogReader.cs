using System.Data;

/// <summary>
/// The index catalog queries over a SQL Server 2008 catalog loaded into the SQLite store
/// (sysidxstats, sysiscols, syscolpars, sysrowsets, sysallocunits). Each method returns an open
/// reader, which the caller disposes.
/// </summary>
internal sealed class SystemCatalogReader : IIndexSqlProvider
{
	private readonly ISysTableStore sysTableStore;

	internal SystemCatalogReader(ISysTableStore sysTableStore)
	{
		this.sysTableStore = sysTableStore;
	}

	private IDataReader Run(string sql, uint objectID, int indexID)
	{
		using (IDbCommand command = sysTableStore.CreateCommand())
		{
			command.CommandText = sql;
			DataStoreBase.AddParameter(command, "@objectID", objectID);
			DataStoreBase.AddParameter(command, "@indexID", indexID);
			return command.ExecuteReader();
		}
	}

	/// <summary>
	/// Key columns of the index in key order: the table column id, the key ordinal and the flags
	/// (4 descending).
	/// </summary>
	public IDataReader GetKeysReader(uint objectID, ushort indexID)
	{
		return Run("SELECT intprop, subid, status FROM sysiscols WHERE idmajor=@objectID AND idminor=@indexID AND (status & 2)=2 ORDER BY subid;", objectID, indexID);
	}

	public IDataReader GetIndexIDsReader(uint objectID)
	{
		return Run("SELECT indid FROM sysidxstats WHERE id=@objectID ORDER BY indid;", objectID, 0);
	}

	public IDataReader GetColumnIDsReader(uint objectID)
	{
		return Run("SELECT name, colid FROM syscolpars WHERE id=@objectID AND number=0;", objectID, 0);
	}

	public IDataReader GetRowsetIDsReader(uint objectID, ushort indexID)
	{
		return Run("SELECT numpart, rowsetid FROM sysrowsets WHERE idmajor=@objectID AND idminor=@indexID ORDER BY numpart;", objectID, indexID);
	}

	public bool GetHasClusteredIndex(uint objectID)
	{
		using (IDataReader reader = Run("SELECT 1 FROM sysidxstats WHERE id=@objectID AND indid=1;", objectID, 1))
		{
			return reader.Read();
		}
	}

	/// <summary>
	/// The index's flags (8 unique, 128 disabled) and its type (1 clustered, 2 nonclustered).
	/// </summary>
	public IDataReader GetIndexReader1(uint objectID, ushort indexID)
	{
		return Run("SELECT (CASE WHEN (status & 8)=8 THEN 8 ELSE 0 END) + (CASE WHEN (status & 128)=128 THEN 128 ELSE 0 END), type FROM sysidxstats WHERE id=@objectID AND indid=@indexID;", objectID, indexID);
	}

	/// <summary>
	/// Rowset, partition number and root page of each partition of the index.
	/// </summary>
	public IDataReader GetIndexReader2(uint objectID, ushort indexID)
	{
		return Run("SELECT rs.rowsetid, rs.numpart, au.pgroot FROM sysrowsets rs INNER JOIN sysallocunits au ON au.ownerid = rs.rowsetid WHERE rs.idmajor=@objectID AND rs.idminor=@indexID AND au.type=1 ORDER BY rs.numpart;", objectID, indexID);
	}

	public IDataReader GetFullKeysNonClusteredReader1(uint objectID, ushort indexID)
	{
		return Run("SELECT subid, intprop, status FROM sysiscols WHERE idmajor=@objectID AND idminor=@indexID ORDER BY subid;", objectID, indexID);
	}

	public IDataReader GetFullKeysNonClusteredReader2(uint objectID)
	{
		return Run("SELECT subid, status FROM sysiscols WHERE idmajor=@objectID AND idminor=1 ORDER BY subid;", objectID, 1);
	}
}
