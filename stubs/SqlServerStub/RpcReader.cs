// A stand-in for SQL Server for this project's programs and tests: reads an RPC request (procedure
// name, then parameters with their TYPE_INFO and values) from a TDS RPC message.
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServerStub
{
	internal class RpcReader
	{
		private readonly byte[] data;
		private int position;

		public RpcReader(byte[] data, int position)
		{
			this.data = data;
			this.position = position;
		}

		private int Byte()
		{
			if (position >= data.Length)
				throw new SqlErrorException(8009, 16, 1, "The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect.");
			return data[position++];
		}

		private int UShort()
		{
			return Byte() | (Byte() << 8);
		}

		private byte[] Take(int count)
		{
			if (count < 0 || position + count > data.Length)
				throw new SqlErrorException(8009, 16, 1, "The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect.");
			byte[] result = new byte[count];
			Buffer.BlockCopy(data, position, result, 0, count);
			position += count;
			return result;
		}

		private string Chars(int count)
		{
			return Encoding.Unicode.GetString(Take(count * 2));
		}

		/// <summary>Reads the request: the procedure's name, then its parameters.</summary>
		public List<RpcParameter> ReadRequest(out string name)
		{
			name = Chars(UShort());
			UShort();
			List<RpcParameter> parameters = new List<RpcParameter>();
			while (position < data.Length)
			{
				// The parameter's name and status flags, then its value.
				Chars(Byte());
				Byte();
				parameters.Add(new RpcParameter(Value()));
			}
			return parameters;
		}

		/// <summary>An nvarchar value, the type the programs pass.</summary>
		private object Value()
		{
			int token = Byte();
			if (token != 0xE7)
				throw new SqlErrorException(8009, 16, 1, string.Format("The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Parameter type 0x{0:X2} is not supported by this server.", token));
			UShort();
			Take(5);
			int actual = UShort();
			return actual == 0xFFFF ? null : Encoding.Unicode.GetString(Take(actual));
		}
	}
}
