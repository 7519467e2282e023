// A stand-in for SQL Server for this project's programs and tests: reads RPC requests (procedure
// name or id, then parameters with their TYPE_INFO and values) from a TDS RPC message.
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServerStub
{
	internal class RpcReader
	{
		private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
		private readonly byte[] data;
		private int position;

		public RpcReader(byte[] data, int position)
		{
			this.data = data;
			this.position = position;
		}

		public bool AtEnd
		{
			get { return position >= data.Length; }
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

		private int Int()
		{
			return UShort() | (UShort() << 16);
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

		/// <summary>Reads one request; a procedure given by id is named after it (10 = sp_executesql).</summary>
		public List<RpcParameter> ReadRequest(out string name)
		{
			int length = UShort();
			if (length == 0xFFFF)
			{
				int id = UShort();
				name = id == 10 ? "sp_executesql" : "procedure id " + id;
			}
			else
				name = Chars(length);
			UShort();
			List<RpcParameter> parameters = new List<RpcParameter>();
			while (position < data.Length)
			{
				int next = data[position];
				if (next == 0x80 || next == 0xFF || next == 0xFE)
				{
					position++;
					break;
				}
				string parameterName = Chars(Byte());
				bool output = (Byte() & 0x01) != 0;
				SqlType type;
				object value = Value(out type);
				parameters.Add(new RpcParameter(parameterName, output, type, value));
			}
			return parameters;
		}

		private object Value(out SqlType type)
		{
			int token = Byte();
			type = SqlType.VarBinary;
			switch (token)
			{
				case 0x1F: return null;
				case 0x30: type = SqlType.TinyInt; return Integer(1);
				case 0x32: type = SqlType.Bit; return Integer(1);
				case 0x34: type = SqlType.SmallInt; return Integer(2);
				case 0x38: type = SqlType.Int; return Integer(4);
				case 0x7F: type = SqlType.BigInt; return Integer(8);
				case 0x3A: case 0x3B: case 0x7A: return Take(4);
				case 0x3C: case 0x3D: case 0x3E: return Take(8);
				case 0x26:
				case 0x68:
				{
					int size = Byte();
					type = token == 0x68 ? SqlType.Bit : size == 8 ? SqlType.BigInt : size == 2 ? SqlType.SmallInt : size == 1 ? SqlType.TinyInt : SqlType.Int;
					int actual = Byte();
					return actual == 0 ? null : Integer(actual);
				}
				case 0x24: case 0x6D: case 0x6E: case 0x6F:
				{
					Byte();
					int actual = Byte();
					return actual == 0 ? null : Take(actual);
				}
				case 0x6A: case 0x6C:
				{
					Take(3);
					int actual = Byte();
					return actual == 0 ? null : Take(actual);
				}
				case 0x28:
				{
					int actual = Byte();
					return actual == 0 ? null : Take(actual);
				}
				case 0x29: case 0x2A: case 0x2B:
				{
					Byte();
					int actual = Byte();
					return actual == 0 ? null : Take(actual);
				}
				case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
				{
					int maxLength = UShort();
					bool text = token != 0xA5 && token != 0xAD;
					if (text)
						Take(5);
					byte[] bytes;
					if (maxLength == 0xFFFF)
						bytes = Plp();
					else
					{
						int actual = UShort();
						bytes = actual == 0xFFFF ? null : Take(actual);
					}
					return Decode(token, bytes, out type);
				}
				case 0x23: case 0x63: case 0x22:
				{
					Int();
					if (token != 0x22)
						Take(5);
					int actual = Int();
					byte[] bytes = actual == -1 ? null : Take(actual);
					return Decode(token, bytes, out type);
				}
				default:
					throw new SqlErrorException(8009, 16, 1, string.Format("The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Parameter type 0x{0:X2} is not supported by this server.", token));
			}
		}

		private long Integer(int size)
		{
			long value = 0;
			for (int i = 0; i < size; i++)
				value |= (long)Byte() << (8 * i);
			// Sign-extend the narrower signed types; tinyint is unsigned.
			if (size == 2)
				value = (short)value;
			else if (size == 4)
				value = (int)value;
			return value;
		}

		/// <summary>A partially length-prefixed value: total length, then chunks up to a zero-length one.</summary>
		private byte[] Plp()
		{
			ulong low = (uint)Int(), high = (uint)Int();
			long total = (long)(low | (high << 32));
			if (total == -1)
				return null;
			List<byte> bytes = new List<byte>();
			int chunk;
			while ((chunk = Int()) != 0)
				bytes.AddRange(Take(chunk));
			return bytes.ToArray();
		}

		private static object Decode(int token, byte[] bytes, out SqlType type)
		{
			bool unicode = token == 0xE7 || token == 0xEF || token == 0x63;
			bool ansi = token == 0xA7 || token == 0xAF || token == 0x23;
			type = unicode || ansi ? SqlType.NVarChar : SqlType.VarBinary;
			if (bytes == null)
				return null;
			if (unicode)
				return Encoding.Unicode.GetString(bytes);
			if (ansi)
				return Latin1.GetString(bytes);
			return bytes;
		}
	}
}
