// A stand-in for SQL Server for this project's programs and tests: one column of a result set.
namespace SqlServerStub
{
	internal class ResultColumn
	{
		public ResultColumn(string name, SqlType type, int length)
		{
			Name = name;
			Type = type;
			Length = length;
		}

		public string Name { get; private set; }
		public SqlType Type { get; private set; }
		/// <summary>Characters for NVarChar, bytes for VarBinary.</summary>
		public int Length { get; private set; }
	}
}
