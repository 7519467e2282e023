// A stand-in for SQL Server for this project's programs and tests: the column types it returns.
namespace SqlServerStub
{
	internal enum SqlType
	{
		Int,
		BigInt,
		NVarChar,
		Bit
	}
}
