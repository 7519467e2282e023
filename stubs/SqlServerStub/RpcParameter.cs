// A stand-in for SQL Server for this project's programs and tests: one parameter of an RPC request.
namespace SqlServerStub
{
	internal class RpcParameter
	{
		public RpcParameter(object value)
		{
			Value = value;
		}

		public object Value { get; private set; }
	}
}
