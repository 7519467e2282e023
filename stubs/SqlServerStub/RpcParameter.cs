// A stand-in for SQL Server for this project's programs and tests: one parameter of an RPC request.
namespace SqlServerStub
{
	internal class RpcParameter
	{
		public RpcParameter(string name, bool output, SqlType type, object value)
		{
			Name = name;
			Output = output;
			Type = type;
			Value = value;
		}

		public string Name { get; private set; }
		public bool Output { get; private set; }
		public SqlType Type { get; private set; }
		public object Value { get; private set; }
	}
}
