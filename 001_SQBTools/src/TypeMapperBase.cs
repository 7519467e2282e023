/// <summary>
/// Maps SQL Server type codes to CLR types.
/// </summary>
internal interface TypeMapperBase
{
	System.Type GetType(int xtype);
}
