// A stand-in for SQL Server for this project's programs and tests: one client connection. It reads
// TDS messages (PRELOGIN, LOGIN7, SQL batch, RPC, attention), keeps the session (login, current
// database) and sends the responses in packets of the negotiated size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStub
{
	internal class TdsConnection
	{
		private const byte PacketBatch = 1, PacketRpc = 3, PacketReply = 4, PacketAttention = 6, PacketLogin = 16, PacketPrelogin = 18;
		private const byte StatusEndOfMessage = 0x01, StatusResetConnection = 0x08, StatusResetConnectionSkipTran = 0x10;
		/// <summary>The version the stand-in reports: 11.00.3000.</summary>
		internal const int VersionMajor = 11, VersionMinor = 0, VersionBuild = 3000;

		private readonly StubServer server;
		private readonly Socket socket;
		private readonly NetworkStream stream;
		private readonly Session session;
		private int packetSize = 4096;
		private byte packetId;
		private bool attention;

		public TdsConnection(StubServer server, Socket socket, int spid)
		{
			this.server = server;
			this.socket = socket;
			Spid = spid;
			stream = new NetworkStream(socket, true);
			session = new Session(server, spid);
		}

		public int Spid { get; private set; }

		public void Close()
		{
			try
			{
				stream.Close();
			}
			catch (Exception)
			{
			}
		}

		public void Run()
		{
			try
			{
				bool loggedIn = false;
				while (true)
				{
					byte status;
					byte type;
					byte[] message = ReadMessage(out type, out status);
					if (message == null)
						break;
					if (type == PacketAttention)
					{
						// The request was answered before the attention came: acknowledge it alone.
						attention = false;
						server.WriteLog("spid {0}: attention after the response", Spid);
						TdsWriter ack = new TdsWriter();
						ack.Done(TdsWriter.DoneToken, TdsWriter.DoneAttention, 0, 0);
						ack.Finish();
						Send(ack.ToArray());
						continue;
					}
					if (type == PacketPrelogin && !loggedIn)
					{
						Send(Prelogin(message));
						continue;
					}
					if (type == PacketLogin && !loggedIn)
					{
						loggedIn = Login(message);
						if (!loggedIn)
							break;
						continue;
					}
					if (!loggedIn)
						break;
					TdsWriter writer = new TdsWriter();
					if ((status & (StatusResetConnection | StatusResetConnectionSkipTran)) != 0)
					{
						session.Reset();
						writer.EnvChange(18, new byte[0], new byte[0]);
					}
					SqlEngine engine = new SqlEngine(session, writer, CheckAttention);
					if (type != PacketBatch && type != PacketRpc)
						break;
					try
					{
						if (type == PacketBatch)
							engine.ExecuteBatch(Encoding.Unicode.GetString(message, HeadersLength(message), message.Length - HeadersLength(message)));
						else
							Rpc(message, engine);
					}
					catch (Exception ex) when (!(ex is IOException || ex is SocketException || ex is ObjectDisposedException))
					{
						// A fault of the stand-in itself (e.g. a data file it cannot read) goes back as an error.
						server.WriteLog("spid {0}: {1}", Spid, ex);
						engine.Fail(new SqlErrorException(50000, 16, 1, ex.GetType().Name + ": " + ex.Message));
					}
					writer.Finish();
					if (CheckAttention())
					{
						// The client cancelled: everything of the request is dropped, only the acknowledgement is sent.
						writer.Clear();
						writer.Done(TdsWriter.DoneToken, TdsWriter.DoneAttention, 0, 0);
						writer.Finish();
						attention = false;
					}
					Send(writer.ToArray());
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			catch (SocketException)
			{
			}
			catch (Exception ex)
			{
				server.WriteLog("spid {0}: {1}", Spid, ex);
			}
			finally
			{
				Close();
				server.Closed(this);
			}
		}

		/// <summary>Reads packets up to the end of a message; null when the client has gone.</summary>
		private byte[] ReadMessage(out byte type, out byte status)
		{
			MemoryStream data = new MemoryStream();
			type = 0;
			status = 0;
			bool first = true;
			while (true)
			{
				byte[] header = ReadExact(8);
				if (header == null)
					return null;
				int length = (header[2] << 8) | header[3];
				byte[] body = ReadExact(length - 8);
				if (body == null)
					return null;
				if (first)
				{
					type = header[0];
					status = header[1];
					first = false;
				}
				data.Write(body, 0, body.Length);
				if ((header[1] & StatusEndOfMessage) != 0)
					return data.ToArray();
			}
		}

		private byte[] ReadExact(int count)
		{
			byte[] buffer = new byte[count];
			int done = 0;
			while (done < count)
			{
				int read = stream.Read(buffer, done, count - done);
				if (read <= 0)
					return null;
				done += read;
			}
			return buffer;
		}

		/// <summary>
		/// True once the client has sent an attention (cancel) while a request runs, or has gone.
		/// </summary>
		private bool CheckAttention()
		{
			if (attention)
				return true;
			try
			{
				if (socket.Poll(0, SelectMode.SelectRead))
				{
					byte[] header = ReadExact(8);
					if (header == null || header[0] == PacketAttention)
					{
						attention = true;
						server.WriteLog("spid {0}: {1}", Spid, header == null ? "client gone" : "attention");
					}
					else
						ReadExact(((header[2] << 8) | header[3]) - 8);
				}
			}
			catch (Exception)
			{
				attention = true;
			}
			return attention;
		}

		private void Send(byte[] payload)
		{
			int chunk = packetSize - 8;
			int offset = 0;
			do
			{
				int length = Math.Min(chunk, payload.Length - offset);
				bool last = offset + length >= payload.Length;
				byte[] packet = new byte[length + 8];
				packet[0] = PacketReply;
				packet[1] = last ? StatusEndOfMessage : (byte)0;
				packet[2] = (byte)(packet.Length >> 8);
				packet[3] = (byte)packet.Length;
				packet[4] = (byte)(Spid >> 8);
				packet[5] = (byte)Spid;
				packet[6] = ++packetId;
				Buffer.BlockCopy(payload, offset, packet, 8, length);
				stream.Write(packet, 0, packet.Length);
				offset += length;
			}
			while (offset < payload.Length);
		}

		/// <summary>Answers PRELOGIN: version, encryption not supported, no instance check, no MARS.</summary>
		private static byte[] Prelogin(byte[] request)
		{
			// The client's PRELOGIN options are never read, so every client gets this same reply;
			// SQL Server takes the client's options into account, for instance when the client
			// asks for encryption.
			byte[][] options =
			{
				new byte[] { VersionMajor, VersionMinor, VersionBuild >> 8, VersionBuild & 0xFF, 0, 0 },
				new byte[] { 2 },
				new byte[] { 0 },
				new byte[0],
				new byte[] { 0 }
			};
			MemoryStream reply = new MemoryStream();
			int offset = options.Length * 5 + 1;
			for (int i = 0; i < options.Length; i++)
			{
				reply.WriteByte((byte)i);
				reply.WriteByte((byte)(offset >> 8));
				reply.WriteByte((byte)offset);
				reply.WriteByte((byte)(options[i].Length >> 8));
				reply.WriteByte((byte)options[i].Length);
				offset += options[i].Length;
			}
			reply.WriteByte(0xFF);
			foreach (byte[] option in options)
				reply.Write(option, 0, option.Length);
			return reply.ToArray();
		}

		private static int UShortAt(byte[] data, int offset)
		{
			return data[offset] | (data[offset + 1] << 8);
		}

		private static string LoginString(byte[] login, int field)
		{
			int offset = UShortAt(login, field), length = UShortAt(login, field + 2);
			return Encoding.Unicode.GetString(login, offset, length * 2);
		}

		/// <summary>Checks LOGIN7 against the one login the stand-in knows and answers it.</summary>
		private bool Login(byte[] login)
		{
			uint tdsVersion = BitConverter.ToUInt32(login, 4);
			int requestedSize = BitConverter.ToInt32(login, 8);
			string user = LoginString(login, 40);
			byte[] password = new byte[UShortAt(login, 46) * 2];
			Buffer.BlockCopy(login, UShortAt(login, 44), password, 0, password.Length);
			for (int i = 0; i < password.Length; i++)
			{
				// LOGIN7 scrambles each byte: nibbles swapped, then XOR 0xA5.
				int b = password[i] ^ 0xA5;
				password[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
			}
			string database = LoginString(login, 68);
			string program = LoginString(login, 48);
			TdsWriter writer = new TdsWriter();
			string error = null;
			// The user name is compared case-sensitively here, while SQL Server compares login
			// names by its collation, which is case-insensitive by default; the password is
			// case-sensitive in both.
			if (user != server.Login || Encoding.Unicode.GetString(password) != server.Password)
				error = string.Format("Login failed for user '{0}'.", user);
			else if (database.Length > 0 && server.FindDatabase(database) == null)
			{
				writer.Error(new SqlErrorException(4060, 11, 1, string.Format("Cannot open database \"{0}\" requested by the login. The login failed.", database)), session.ServerName);
				error = string.Format("Login failed for user '{0}'.", user);
			}
			server.WriteLog("spid {0}: login '{1}' from '{2}' to '{3}': {4}", Spid, user, program, database, error ?? "ok");
			if (error != null)
			{
				writer.Error(new SqlErrorException(18456, 14, 1, error), session.ServerName);
				writer.Done(TdsWriter.DoneToken, 0, 0, 0);
				writer.Finish();
				Send(writer.ToArray());
				return false;
			}
			// With no database named in LOGIN7 the session opens in master; SQL Server opens the
			// login's default database instead, which is master only until it is changed.
			session.Login(database.Length > 0 ? server.FindDatabase(database) : "master");
			writer.EnvChange(1, session.Database, "");
			writer.Info(5701, 2, 0, string.Format("Changed database context to '{0}'.", session.Database), session.ServerName, "", 1);
			writer.EnvChange(7, TdsWriter.Collation, new byte[0]);
			writer.EnvChange(2, "us_english", "");
			writer.Info(5703, 1, 0, "Changed language setting to us_english.", session.ServerName, "", 1);
			writer.LoginAck(tdsVersion, "SQL Server stand-in", VersionMajor, VersionMinor, VersionBuild);
			int size = Math.Max(512, Math.Min(32767, requestedSize == 0 ? 4096 : requestedSize));
			writer.EnvChange(4, size.ToString(), packetSize.ToString());
			writer.Done(TdsWriter.DoneToken, 0, 0, 0);
			writer.Finish();
			Send(writer.ToArray());
			packetSize = size;
			return true;
		}

		/// <summary>The length of the ALL_HEADERS block at the start of a batch or RPC request.</summary>
		private static int HeadersLength(byte[] message)
		{
			return message.Length >= 4 ? BitConverter.ToInt32(message, 0) : 0;
		}

		/// <summary>Reads the RPC request of the message and runs it.</summary>
		private void Rpc(byte[] message, SqlEngine engine)
		{
			string name;
			List<RpcParameter> parameters;
			try
			{
				parameters = new RpcReader(message, HeadersLength(message)).ReadRequest(out name);
			}
			catch (SqlErrorException ex)
			{
				engine.Fail(ex);
				return;
			}
			engine.ExecuteRpc(name, parameters);
		}
	}
}
