// A stand-in for SQL Server for this project's programs and tests: builds the TDS token stream of one
// response (LOGINACK, ENVCHANGE, INFO, ERROR, COLMETADATA, ROW, RETURNSTATUS, DONE tokens).
using System;
using System.IO;
using System.Text;

namespace SqlServerStub
{
	internal class TdsWriter
	{
		public const byte DoneToken = 0xFD, DoneProcToken = 0xFE, DoneInProcToken = 0xFF;
		public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
		/// <summary>SQL_Latin1_General_CP1_CI_AS.</summary>
		public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

		private readonly MemoryStream buffer = new MemoryStream();
		private long lastDone = -1;
		private bool statementError;

		public byte[] ToArray()
		{
			return buffer.ToArray();
		}

		public void Clear()
		{
			buffer.SetLength(0);
			lastDone = -1;
			statementError = false;
		}

		/// <summary>Clears the "more" bit of the last DONE token, making it the final one of the response.</summary>
		public void Finish()
		{
			if (lastDone < 0)
				Done(DoneToken, 0, 0, 0);
			byte[] data = buffer.GetBuffer();
			data[lastDone] &= unchecked((byte)~DoneMore);
		}

		public void Byte(int value)
		{
			buffer.WriteByte((byte)value);
		}

		public void UShort(int value)
		{
			Byte(value);
			Byte(value >> 8);
		}

		public void Int(int value)
		{
			UShort(value);
			UShort(value >> 16);
		}

		public void Long(long value)
		{
			Int((int)value);
			Int((int)(value >> 32));
		}

		public void Bytes(byte[] data)
		{
			buffer.Write(data, 0, data.Length);
		}

		public void BVarChar(string value)
		{
			Byte(value.Length);
			Bytes(Encoding.Unicode.GetBytes(value));
		}

		public void UsVarChar(string value)
		{
			UShort(value.Length);
			Bytes(Encoding.Unicode.GetBytes(value));
		}

		/// <summary>Writes a token with a 2-byte length before its body.</summary>
		private void Sized(byte token, Action body)
		{
			Byte(token);
			long lengthAt = buffer.Position;
			UShort(0);
			body();
			long end = buffer.Position;
			buffer.Position = lengthAt;
			UShort((int)(end - lengthAt - 2));
			buffer.Position = end;
		}

		public void EnvChange(int type, string newValue, string oldValue)
		{
			Sized(0xE3, () => { Byte(type); BVarChar(newValue); BVarChar(oldValue); });
		}

		public void EnvChange(int type, byte[] newValue, byte[] oldValue)
		{
			Sized(0xE3, () => { Byte(type); Byte(newValue.Length); Bytes(newValue); Byte(oldValue.Length); Bytes(oldValue); });
		}

		public void Info(int number, int state, int severity, string message, string server, string procedure, int line)
		{
			Sized(0xAB, () => Message(number, state, severity, message, server, procedure, line));
		}

		public void Error(SqlErrorException error, string server)
		{
			statementError = true;
			Sized(0xAA, () => Message(error.Number, error.State, error.Severity, error.Message, server, "", 1));
		}

		private void Message(int number, int state, int severity, string message, string server, string procedure, int line)
		{
			Int(number);
			Byte(state);
			Byte(severity);
			UsVarChar(message);
			BVarChar(server);
			BVarChar(procedure);
			Int(line);
		}

		public void LoginAck(uint tdsVersion, string program, int major, int minor, int build)
		{
			Sized(0xAD, () =>
			{
				Byte(1);
				Byte((int)(tdsVersion >> 24));
				Byte((int)(tdsVersion >> 16));
				Byte((int)(tdsVersion >> 8));
				Byte((int)tdsVersion);
				BVarChar(program);
				Byte(major);
				Byte(minor);
				Byte(build >> 8);
				Byte(build);
			});
		}

		public void Done(byte token, ushort status, ushort command, long rows)
		{
			Byte(token);
			lastDone = buffer.Position;
			UShort(status | DoneMore | (statementError ? DoneError : 0));
			statementError = false;
			UShort(command);
			Long(rows);
		}

		public void ReturnStatus(int value)
		{
			Byte(0x79);
			Int(value);
		}

		public void ColMetadata(ResultColumn[] columns)
		{
			Byte(0x81);
			UShort(columns.Length);
			foreach (ResultColumn column in columns)
			{
				Int(0);
				UShort(0x0001 | 0x0008);
				switch (column.Type)
				{
					case SqlType.NVarChar:
						Byte(0xE7);
						UShort(column.Length * 2);
						Bytes(Collation);
						break;
					default:
						// A Bit column is also sent as a 4-byte INTN value, while SQL Server sends
						// bit columns as BITN, so a client reads an int rather than a boolean.
						Byte(0x26);
						Byte(IntSize(column.Type));
						break;
				}
				BVarChar(column.Name ?? "");
			}
		}

		public void Row(ResultColumn[] columns, object[] values)
		{
			Byte(0xD1);
			for (int i = 0; i < columns.Length; i++)
			{
				object value = values[i];
				switch (columns[i].Type)
				{
					case SqlType.NVarChar:
						if (value == null)
							UShort(0xFFFF);
						else
						{
							byte[] text = Encoding.Unicode.GetBytes((string)value);
							UShort(text.Length);
							Bytes(text);
						}
						break;
					default:
						if (value == null)
							Byte(0);
						else
						{
							int size = IntSize(columns[i].Type);
							long number = Convert.ToInt64(value);
							Byte(size);
							for (int b = 0; b < size; b++)
								Byte((int)(number >> (8 * b)));
						}
						break;
				}
			}
		}

		private static int IntSize(SqlType type)
		{
			return type == SqlType.BigInt ? 8 : 4;
		}
	}
}
