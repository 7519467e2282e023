// A stand-in for SQL Server for this project's programs and tests: runs the T-SQL batches and RPC
// requests of one request. It knows SELECT (with FROM sysdatabases/sysfiles, WHERE, ORDER BY, SUM,
// the built-in functions the programs use), USE, SET, PRINT and EXEC of sp_executesql and the
// compression test procedures in master. Batches sent to a user database that are not plain queries
// (a recovery script) are appended to <data>/<database>.log. Anything else gets an ERROR token.
// Every database is online; one whose .mdf file is read-only is a read-only database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlServerStub
{
	internal class SqlEngine
	{
		private const ushort CommandSelect = 0xC1;
		private const int CompatibilityLevel = TdsConnection.VersionMajor * 10;
		private static readonly object LogLock = new object();
		private static readonly string[] Reserved =
		{
			"ADD", "ALL", "ALTER", "AND", "AS", "ASC", "BACKUP", "BEGIN", "BREAK", "BULK", "BY", "CASE", "CAST", "CHECKPOINT", "CLOSE",
			"COMMIT", "CONTINUE", "CREATE", "DBCC", "DEALLOCATE", "DECLARE", "DEFAULT", "DELETE", "DENY", "DESC", "DISABLE", "DROP",
			"ELSE", "ENABLE", "END", "EXEC", "EXECUTE", "FETCH", "FROM", "GO", "GOTO", "GRANT", "GROUP", "HAVING", "IF", "IN",
			"INSERT", "INTO", "IS", "JOIN", "KILL", "LIKE", "MERGE", "NOT", "NULL", "ON", "OPEN", "OR", "ORDER", "PRINT",
			"RAISERROR", "READTEXT", "RECONFIGURE", "RESTORE", "RETURN", "REVOKE", "ROLLBACK", "SAVE", "SELECT", "SET", "SHUTDOWN",
			"TABLE", "THROW", "TOP", "TRUNCATE", "UNION", "UPDATE", "UPDATETEXT", "USE", "VALUES", "WAITFOR", "WHERE", "WHILE",
			"WITH", "WRITETEXT"
		};
		private static readonly string[] SetOptions =
		{
			"ANSI_DEFAULTS", "ANSI_NULL_DFLT_OFF", "ANSI_NULL_DFLT_ON", "ANSI_NULLS", "ANSI_PADDING", "ANSI_WARNINGS", "ARITHABORT",
			"ARITHIGNORE", "CONCAT_NULL_YIELDS_NULL", "CURSOR_CLOSE_ON_COMMIT", "FMTONLY", "FORCEPLAN", "IMPLICIT_TRANSACTIONS",
			"NOCOUNT", "NOEXEC", "NUMERIC_ROUNDABORT", "PARSEONLY", "QUOTED_IDENTIFIER", "XACT_ABORT", "STATISTICS"
		};
		private static readonly string[] ValueSetOptions = { "TEXTSIZE", "LOCK_TIMEOUT", "DATEFORMAT", "DATEFIRST", "LANGUAGE", "DEADLOCK_PRIORITY", "ROWCOUNT", "CONTEXT_INFO" };

		private readonly Session session;
		private readonly TdsWriter writer;
		private readonly Func<bool> interrupted;
		private readonly Dictionary<string, RpcParameter> variables = new Dictionary<string, RpcParameter>(StringComparer.OrdinalIgnoreCase);
		private List<SqlToken> tokens;
		private int position;
		private int depth;

		public SqlEngine(Session session, TdsWriter writer, Func<bool> interrupted)
		{
			this.session = session;
			this.writer = writer;
			this.interrupted = interrupted;
		}

		private StubServer Server
		{
			get { return session.Server; }
		}

		public bool Interrupted()
		{
			return interrupted();
		}

		public void Fail(SqlErrorException error)
		{
			writer.Error(error, session.ServerName);
			writer.Done(depth > 0 ? TdsWriter.DoneProcToken : TdsWriter.DoneToken, 0, 0, 0);
		}

		private void Done(ushort command, long rows, bool counted)
		{
			bool count = counted && !session.NoCount;
			writer.Done(depth > 0 ? TdsWriter.DoneInProcToken : TdsWriter.DoneToken, count ? TdsWriter.DoneCount : (ushort)0, command, count ? rows : 0);
		}

		public void ExecuteBatch(string sql)
		{
			Server.WriteLog("spid {0} [{1}] batch: {2}", session.Spid, session.Database, sql);
			bool script = !StubServer.IsSystemDatabase(session.Database);
			List<Action> statements;
			bool query;
			try
			{
				statements = Parse(sql, out query);
			}
			catch (SqlErrorException ex)
			{
				// A statement the stand-in cannot run: in a user database that is a recovery script
				// batch, which is recorded; elsewhere it is an error.
				if (script && (ex.Number == 102 || ex.Number == 156))
				{
					AppendToLog(sql);
					Done(0, 0, false);
				}
				else
					Fail(ex);
				return;
			}
			if (script && !query)
				AppendToLog(sql);
			try
			{
				foreach (Action statement in statements)
				{
					if (interrupted())
						return;
					statement();
				}
			}
			catch (SqlErrorException ex)
			{
				Fail(ex);
			}
		}

		private void AppendToLog(string sql)
		{
			lock (LogLock)
				File.AppendAllText(Server.LogFile(session.Database), sql + Environment.NewLine + "GO" + Environment.NewLine, Encoding.UTF8);
		}

		public void ExecuteRpc(string name, List<RpcParameter> parameters)
		{
			Server.WriteLog("spid {0} [{1}] rpc: {2} ({3} parameters)", session.Spid, session.Database, name, parameters.Count);
			depth++;
			try
			{
				tokens = SqlTokenizer.Tokenize(name);
				position = 0;
				string[] parts = ObjectName();
				if (Peek.Kind != SqlToken.End)
					throw SqlErrorException.Syntax(Peek.Text);
				CallProcedure(name, parts, parameters);
			}
			catch (SqlErrorException ex)
			{
				Fail(ex);
			}
			finally
			{
				depth--;
			}
		}

		// ---- statements ----

		private List<Action> Parse(string sql, out bool query)
		{
			tokens = SqlTokenizer.Tokenize(sql);
			position = 0;
			query = true;
			List<Action> statements = new List<Action>();
			while (true)
			{
				while (Peek.IsSymbol(";"))
					position++;
				SqlToken token = Peek;
				if (token.Kind == SqlToken.End)
					break;
				if (token.Is("SELECT"))
					statements.Add(ParseSelect());
				else if (token.Is("USE"))
					statements.Add(ParseUse());
				else
				{
					query = false;
					if (token.Is("SET"))
						statements.Add(ParseSet());
					else if (token.Is("PRINT"))
						statements.Add(ParsePrint());
					else if (token.Is("EXEC") || token.Is("EXECUTE"))
					{
						position++;
						statements.Add(ParseExec());
					}
					else if (statements.Count == 0 && token.Kind == SqlToken.Word && !IsReserved(token))
						statements.Add(ParseExec());
					else
						throw Unexpected(token);
				}
			}
			return statements;
		}

		private SqlToken Peek
		{
			get { return tokens[position]; }
		}

		private SqlToken PeekAt(int offset)
		{
			return tokens[Math.Min(position + offset, tokens.Count - 1)];
		}

		private static bool IsReserved(SqlToken token)
		{
			return token.Kind == SqlToken.Word && !token.Quoted && Array.IndexOf(Reserved, token.Text.ToUpperInvariant()) >= 0;
		}

		private static SqlErrorException Unexpected(SqlToken token)
		{
			if (IsReserved(token))
				return new SqlErrorException(156, 15, 1, string.Format("Incorrect syntax near the keyword '{0}'.", token.Text.ToLowerInvariant()));
			return SqlErrorException.Syntax(token.Kind == SqlToken.String ? token.Text : token.ToString());
		}

		private void Expect(string keyword)
		{
			if (!Peek.Is(keyword))
				throw Unexpected(Peek);
			position++;
		}

		private void ExpectSymbol(string symbol)
		{
			if (!Peek.IsSymbol(symbol))
				throw Unexpected(Peek);
			position++;
		}

		private SqlToken Word()
		{
			if (Peek.Kind != SqlToken.Word || IsReserved(Peek))
				throw Unexpected(Peek);
			return tokens[position++];
		}

		/// <summary>A one- to four-part name; returns database (null if not given), schema ("" if not given) and name.</summary>
		private string[] ObjectName()
		{
			List<string> parts = new List<string> { Word().Text };
			while (Peek.IsSymbol("."))
			{
				position++;
				parts.Add(Peek.IsSymbol(".") ? "" : Word().Text);
			}
			if (parts.Count > 4)
				throw SqlErrorException.Syntax(".");
			parts.Reverse();
			string database = parts.Count > 2 && parts[2].Length > 0 ? parts[2] : null;
			return new[] { database, parts.Count > 1 ? parts[1] : "", parts[0] };
		}

		private Action ParseUse()
		{
			position++;
			string name = Word().Text;
			return () =>
			{
				string database = Server.FindDatabase(name);
				if (database == null)
					throw SqlErrorException.NoDatabase(name);
				string old = session.Database;
				session.Database = database;
				writer.EnvChange(1, database, old);
				writer.Info(5701, 1, 0, string.Format("Changed database context to '{0}'.", database), session.ServerName, "", 1);
				Done(0, 0, false);
			};
		}

		private Action ParseSet()
		{
			position++;
			if (Peek.Is("TRANSACTION"))
			{
				// SET TRANSACTION ISOLATION LEVEL <level>: one session at a time reads files, so all levels behave alike.
				position++;
				Expect("ISOLATION");
				Expect("LEVEL");
				string level = Word().Text;
				if (Peek.Kind == SqlToken.Word && !IsReserved(Peek) && (level.Equals("READ", StringComparison.OrdinalIgnoreCase) || level.Equals("REPEATABLE", StringComparison.OrdinalIgnoreCase)))
					level += " " + Word().Text;
				return () => { session.Options["TRANSACTION ISOLATION LEVEL"] = level.ToUpperInvariant(); Done(0, 0, false); };
			}
			if (Peek.Is("IDENTITY_INSERT"))
			{
				position++;
				string[] table = ObjectName();
				string value = OnOff();
				return () => { session.Options["IDENTITY_INSERT " + table[2]] = value; Done(0, 0, false); };
			}
			List<string> options = new List<string>();
			SqlToken option = Peek;
			string name = option.Kind == SqlToken.Word ? option.Text.ToUpperInvariant() : "";
			if (Array.IndexOf(ValueSetOptions, name) >= 0)
			{
				position++;
				SqlToken value = tokens[position++];
				if (value.Kind == SqlToken.End || value.Kind == SqlToken.Symbol)
					throw Unexpected(value);
				return () => { session.Options[name] = value.Text; Done(0, 0, false); };
			}
			while (true)
			{
				option = Peek;
				name = option.Kind == SqlToken.Word ? option.Text.ToUpperInvariant() : "";
				if (Array.IndexOf(SetOptions, name) < 0)
				{
					if (option.Kind == SqlToken.Word && !IsReserved(option))
						throw new SqlErrorException(195, 15, 1, string.Format("'{0}' is not a recognized SET option.", option.Text));
					throw Unexpected(option);
				}
				position++;
				if (name == "STATISTICS")
					name += " " + Word().Text.ToUpperInvariant();
				options.Add(name);
				if (!Peek.IsSymbol(","))
					break;
				position++;
			}
			string setting = OnOff();
			return () =>
			{
				foreach (string o in options)
					session.Options[o] = setting;
				Done(0, 0, false);
			};
		}

		private string OnOff()
		{
			if (Peek.Is("ON") || Peek.Is("OFF"))
				return tokens[position++].Text.ToUpperInvariant();
			throw Unexpected(Peek);
		}

		private Action ParsePrint()
		{
			position++;
			SqlExpression message = Expression(null);
			return () =>
			{
				writer.Info(0, 1, 0, Convert.ToString(message.Eval(null, null), CultureInfo.InvariantCulture) ?? "", session.ServerName, "", 1);
				Done(0, 0, false);
			};
		}

		/// <summary>[@status =] procedure [argument [OUTPUT], ...]; an argument is a literal, variable or @name = value.</summary>
		private Action ParseExec()
		{
			if (Peek.Kind == SqlToken.Variable && PeekAt(1).IsSymbol("="))
				throw new SqlErrorException(137, 15, 2, string.Format("Must declare the scalar variable \"{0}\".", Peek.Text));
			int start = position;
			string[] name = ObjectName();
			string written = string.Join("", tokens.GetRange(start, position - start).ConvertAll(t => t.Quoted ? "[" + t.Text + "]" : t.Text).ToArray());
			List<Func<RpcParameter>> arguments = new List<Func<RpcParameter>>();
			if (Peek.Kind != SqlToken.End && !Peek.IsSymbol(";") && !StartsStatement(Peek))
			{
				while (true)
				{
					string parameter = "";
					if (Peek.Kind == SqlToken.Variable && PeekAt(1).IsSymbol("="))
					{
						parameter = Peek.Text;
						position += 2;
					}
					SqlExpression value = Primary(null);
					bool output = Peek.Is("OUTPUT") || Peek.Is("OUT");
					if (output)
						position++;
					string argumentName = parameter;
					arguments.Add(() => new RpcParameter(argumentName, output, value.Type, value.Eval(null, null)));
					if (!Peek.IsSymbol(","))
						break;
					position++;
				}
			}
			return () =>
			{
				depth++;
				try
				{
					CallProcedure(written, name, arguments.ConvertAll(a => a()));
				}
				finally
				{
					depth--;
				}
			};
		}

		private static bool StartsStatement(SqlToken token)
		{
			return token.Is("SELECT") || token.Is("USE") || token.Is("SET") || token.Is("EXEC") || token.Is("EXECUTE") || token.Is("PRINT");
		}

		// ---- procedures ----

		private void CallProcedure(string written, string[] name, List<RpcParameter> arguments)
		{
			string database = name[0] == null ? session.Database : Server.FindDatabase(name[0]);
			string schema = name[1];
			string procedure = name[2].ToLowerInvariant();
			bool known = database != null && (schema.Length == 0 || schema.Equals("dbo", StringComparison.OrdinalIgnoreCase) || schema.Equals("sys", StringComparison.OrdinalIgnoreCase));
			bool inMaster = known && database.Equals("master", StringComparison.OrdinalIgnoreCase);
			if (known && procedure == "sp_executesql")
				ExecuteSql(arguments);
			else if (inMaster && (procedure == "sqbtest" || procedure == "sqbteststatus"))
			{
				string target = DatabaseArgument(procedure, arguments);
				CompressionTest test = Server.Test(target);
				object[] figures = procedure == "sqbtest"
					? test.Run(Server.DataFile(target), Server.BlockDelayMs, interrupted)
					: test.Snapshot();
				ResultColumn[] columns =
				{
					new ResultColumn("ProcessedSize", SqlType.BigInt, 8),
					new ResultColumn("Level1Size", SqlType.BigInt, 8),
					new ResultColumn("Level2Size", SqlType.BigInt, 8),
					new ResultColumn("Level3Size", SqlType.BigInt, 8),
					new ResultColumn("Level4Size", SqlType.BigInt, 8),
					new ResultColumn("Status", SqlType.Int, 4)
				};
				writer.ColMetadata(columns);
				writer.Row(columns, figures);
				Done(CommandSelect, 1, true);
			}
			else if (known && procedure == "sp_dbcmptlevel" && arguments.Count == 1)
			{
				// Reports the level of a database as an informational message; every database is at the server's level.
				DatabaseArgument(procedure, arguments);
				writer.Info(15054, 1, 10, string.Format("The current compatibility level is {0}.", CompatibilityLevel), session.ServerName, procedure, 1);
			}
			else if (inMaster && procedure == "sqbtestcancel")
				Server.Test(DatabaseArgument(procedure, arguments)).Cancel();
			else
				throw new SqlErrorException(2812, 16, 62, string.Format("Could not find stored procedure '{0}'.", written));
			writer.ReturnStatus(0);
			writer.Done(TdsWriter.DoneProcToken, 0, 0xE0, 0);
		}

		private string DatabaseArgument(string procedure, List<RpcParameter> arguments)
		{
			if (arguments.Count == 0 || arguments[0].Value == null)
				throw new SqlErrorException(201, 16, 4, string.Format("Procedure or function '{0}' expects parameter '@database', which was not supplied.", procedure));
			string name = Convert.ToString(arguments[0].Value, CultureInfo.InvariantCulture);
			string database = Server.FindDatabase(name);
			if (database == null)
				throw SqlErrorException.NoDatabase(name);
			return database;
		}

		/// <summary>sp_executesql @stmt, @params, @name = value...: runs the statement with the values as variables.</summary>
		private void ExecuteSql(List<RpcParameter> arguments)
		{
			if (arguments.Count == 0 || !(arguments[0].Value is string))
				throw new SqlErrorException(214, 16, 2, "Procedure expects parameter '@statement' of type 'ntext/nchar/nvarchar'.");
			SqlEngine inner = new SqlEngine(session, writer, interrupted);
			inner.depth = depth;
			for (int i = 2; i < arguments.Count; i++)
				inner.variables[arguments[i].Name] = arguments[i];
			bool query;
			string sql = (string)arguments[0].Value;
			Server.WriteLog("spid {0} [{1}] sp_executesql: {2}", session.Spid, session.Database, sql);
			foreach (Action statement in inner.Parse(sql, out query))
			{
				if (interrupted())
					return;
				statement();
			}
		}

		// ---- SELECT ----

		private Action ParseSelect()
		{
			position++;
			int top = -1;
			if (Peek.Is("TOP"))
			{
				position++;
				bool parenthesis = Peek.IsSymbol("(");
				if (parenthesis)
					position++;
				if (Peek.Kind != SqlToken.Number)
					throw Unexpected(Peek);
				top = int.Parse(tokens[position++].Text, CultureInfo.InvariantCulture);
				if (parenthesis)
					ExpectSymbol(")");
			}
			SqlTable table = FindFrom();
			List<SqlExpression> items = new List<SqlExpression>();
			while (true)
			{
				if (Peek.IsSymbol("*"))
				{
					if (table == null)
						throw new SqlErrorException(263, 16, 1, "Must specify table to select from.");
					position++;
					foreach (ResultColumn column in table.Columns)
						items.Add(Column(table, column.Name));
				}
				else
				{
					SqlExpression item = Expression(table);
					if (Peek.Is("AS"))
					{
						position++;
						item.Name = Peek.Kind == SqlToken.String ? tokens[position++].Text : Word().Text;
					}
					else if ((Peek.Kind == SqlToken.Word && !IsReserved(Peek)) || Peek.Kind == SqlToken.String)
						item.Name = tokens[position++].Text;
					items.Add(item);
				}
				if (!Peek.IsSymbol(","))
					break;
				position++;
			}
			if (Peek.Is("FROM"))
			{
				position++;
				ObjectName();
			}
			SqlExpression where = null;
			if (Peek.Is("WHERE"))
			{
				position++;
				where = Expression(table);
			}
			List<KeyValuePair<SqlExpression, bool>> order = new List<KeyValuePair<SqlExpression, bool>>();
			if (Peek.Is("ORDER"))
			{
				position++;
				Expect("BY");
				while (true)
				{
					SqlExpression key = null;
					if (Peek.Kind == SqlToken.Word && !PeekAt(1).IsSymbol("(") && !PeekAt(1).IsSymbol(".") && (table == null || table.Find(Peek.Text) == null))
						key = items.Find(i => string.Equals(i.Name, Peek.Text, StringComparison.OrdinalIgnoreCase));
					if (key != null)
						position++;
					else
						key = Expression(table);
					bool descending = Peek.Is("DESC");
					if (descending || Peek.Is("ASC"))
						position++;
					order.Add(new KeyValuePair<SqlExpression, bool>(key, descending));
					if (!Peek.IsSymbol(","))
						break;
					position++;
				}
			}
			return () => RunSelect(items, table, where, order, top);
		}

		/// <summary>Looks ahead for the statement's FROM clause, so the select list knows the table's columns.</summary>
		private SqlTable FindFrom()
		{
			int level = 0;
			for (int i = position; i < tokens.Count; i++)
			{
				SqlToken token = tokens[i];
				if (token.IsSymbol("("))
					level++;
				else if (token.IsSymbol(")"))
					level--;
				else if (level == 0 && (token.Kind == SqlToken.End || token.IsSymbol(";") || StartsStatement(token) || token.Is("WHERE") || token.Is("ORDER")))
					return null;
				else if (level == 0 && token.Is("FROM"))
				{
					int saved = position;
					position = i + 1;
					string[] name = ObjectName();
					position = saved;
					return Table(name);
				}
			}
			return null;
		}

		private SqlTable Table(string[] name)
		{
			string schema = name[1];
			bool system = schema.Length == 0 || schema.Equals("dbo", StringComparison.OrdinalIgnoreCase) || schema.Equals("sys", StringComparison.OrdinalIgnoreCase);
			string given = name[0];
			Func<string> database = () =>
			{
				string found = Server.FindDatabase(given ?? session.Database);
				if (found == null)
					throw SqlErrorException.NoDatabase(given);
				return found;
			};
			if (system && name[2].Equals("sysdatabases", StringComparison.OrdinalIgnoreCase))
			{
				return new SqlTable("sysdatabases", new[]
				{
					new ResultColumn("name", SqlType.NVarChar, 128),
					new ResultColumn("dbid", SqlType.SmallInt, 2),
					new ResultColumn("sid", SqlType.VarBinary, 85),
					new ResultColumn("status", SqlType.Int, 4),
					new ResultColumn("cmptlevel", SqlType.TinyInt, 1),
					new ResultColumn("filename", SqlType.NVarChar, 260)
				}, () =>
				{
					database();
					List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
					foreach (string db in Server.DatabaseNames())
					{
						Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
						row["name"] = db;
						row["dbid"] = DatabaseId(db);
						row["sid"] = new byte[] { 1 };
						// 1024 = read only; the other bits of the programs' masks (loading, offline) never apply to a file.
						row["status"] = Server.IsReadOnly(db) ? 1024 : 0;
						row["cmptlevel"] = (byte)CompatibilityLevel;
						row["filename"] = Server.DataFile(db);
						rows.Add(row);
					}
					return rows;
				});
			}
			if (system && name[2].Equals("sysfiles", StringComparison.OrdinalIgnoreCase))
			{
				return new SqlTable("sysfiles", new[]
				{
					new ResultColumn("fileid", SqlType.SmallInt, 2),
					new ResultColumn("groupid", SqlType.SmallInt, 2),
					new ResultColumn("size", SqlType.Int, 4),
					new ResultColumn("maxsize", SqlType.Int, 4),
					new ResultColumn("growth", SqlType.Int, 4),
					new ResultColumn("status", SqlType.Int, 4),
					new ResultColumn("name", SqlType.NVarChar, 128),
					new ResultColumn("filename", SqlType.NVarChar, 260)
				}, () => Server.Files(database()));
			}
			string written = (given == null ? "" : given + ".") + (schema.Length > 0 || given != null ? schema + "." : "") + name[2];
			throw new SqlErrorException(208, 16, 1, string.Format("Invalid object name '{0}'.", written));
		}

		/// <summary>master 1, tempdb 2, model 3, msdb 4, then the user databases in name order.</summary>
		private short DatabaseId(string database)
		{
			int system = Array.IndexOf(new[] { "master", "tempdb", "model", "msdb" }, database.ToLowerInvariant());
			if (system >= 0)
				return (short)(system + 1);
			List<string> names = Server.DatabaseNames();
			names.RemoveAll(StubServer.IsSystemDatabase);
			return (short)(5 + names.FindIndex(n => n.Equals(database, StringComparison.OrdinalIgnoreCase)));
		}

		private void RunSelect(List<SqlExpression> items, SqlTable table, SqlExpression where, List<KeyValuePair<SqlExpression, bool>> order, int top)
		{
			List<Dictionary<string, object>> rows = table == null ? new List<Dictionary<string, object>> { null } : table.Rows();
			if (where != null)
				rows = rows.FindAll(r => True(where.Eval(r, null)));
			List<object[]> output = new List<object[]>();
			if (items.Exists(i => i.Aggregate))
				output.Add(items.ConvertAll(i => i.Eval(null, rows)).ToArray());
			else
			{
				List<KeyValuePair<int, Dictionary<string, object>>> numbered = new List<KeyValuePair<int, Dictionary<string, object>>>();
				for (int i = 0; i < rows.Count; i++)
					numbered.Add(new KeyValuePair<int, Dictionary<string, object>>(i, rows[i]));
				numbered.Sort((a, b) =>
				{
					foreach (KeyValuePair<SqlExpression, bool> key in order)
					{
						int result = Compare(key.Key.Eval(a.Value, null), key.Key.Eval(b.Value, null));
						if (result != 0)
							return key.Value ? -result : result;
					}
					return a.Key.CompareTo(b.Key);
				});
				foreach (KeyValuePair<int, Dictionary<string, object>> row in numbered)
				{
					if (top >= 0 && output.Count >= top)
						break;
					output.Add(items.ConvertAll(i => i.Eval(row.Value, null)).ToArray());
				}
			}
			ResultColumn[] columns = items.ConvertAll(i => new ResultColumn(i.Name ?? "", i.Type == SqlType.Bit ? SqlType.Int : i.Type, i.Length)).ToArray();
			writer.ColMetadata(columns);
			foreach (object[] values in output)
			{
				for (int i = 0; i < values.Length; i++)
					values[i] = Coerce(values[i], columns[i].Type);
				writer.Row(columns, values);
			}
			Done(CommandSelect, output.Count, true);
		}

		private static bool True(object value)
		{
			return value is bool && (bool)value;
		}

		private static object Coerce(object value, SqlType type)
		{
			if (value == null)
				return null;
			if (type == SqlType.NVarChar)
				return value is string ? value : Convert.ToString(value, CultureInfo.InvariantCulture);
			if (type == SqlType.VarBinary)
				return value as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
			if (value is bool)
				return (bool)value ? 1 : 0;
			long number;
			if (value is string)
			{
				if (!long.TryParse(((string)value).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
					throw new SqlErrorException(245, 16, 1, string.Format("Conversion failed when converting the nvarchar value '{0}' to data type {1}.", value, type.ToString().ToLowerInvariant()));
			}
			else
				number = Convert.ToInt64(value, CultureInfo.InvariantCulture);
			switch (type)
			{
				case SqlType.BigInt: return number;
				case SqlType.SmallInt: return (short)number;
				case SqlType.TinyInt: return (byte)number;
				default:
					if (number > int.MaxValue || number < int.MinValue)
						throw new SqlErrorException(8115, 16, 2, "Arithmetic overflow error converting expression to data type int.");
					return (int)number;
			}
		}

		private static bool IsNumber(object value)
		{
			return value is int || value is long || value is short || value is byte || value is bool;
		}

		private static int Compare(object a, object b)
		{
			if (a == null || b == null)
				return a == null ? (b == null ? 0 : -1) : 1;
			if (IsNumber(a) && IsNumber(b))
				return Convert.ToInt64(a).CompareTo(Convert.ToInt64(b));
			// The stand-in's collation is case-insensitive, like SQL_Latin1_General_CP1_CI_AS.
			return string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
		}

		// ---- expressions ----

		private SqlExpression Expression(SqlTable table)
		{
			SqlExpression left = AndExpression(table);
			while (Peek.Is("OR"))
			{
				position++;
				SqlExpression l = left, r = AndExpression(table);
				left = Predicate(l, r, (row, group) =>
				{
					object a = l.Eval(row, group), b = r.Eval(row, group);
					if (True(a) || True(b))
						return true;
					return a == null || b == null ? null : (object)false;
				});
			}
			return left;
		}

		private SqlExpression AndExpression(SqlTable table)
		{
			SqlExpression left = NotExpression(table);
			while (Peek.Is("AND"))
			{
				position++;
				SqlExpression l = left, r = NotExpression(table);
				left = Predicate(l, r, (row, group) =>
				{
					object a = l.Eval(row, group), b = r.Eval(row, group);
					if (a is bool && !(bool)a || b is bool && !(bool)b)
						return false;
					return a == null || b == null ? null : (object)true;
				});
			}
			return left;
		}

		private SqlExpression NotExpression(SqlTable table)
		{
			if (!Peek.Is("NOT"))
				return Comparison(table);
			position++;
			SqlExpression inner = NotExpression(table);
			return Predicate(inner, inner, (row, group) =>
			{
				object value = inner.Eval(row, group);
				return value == null ? null : (object)!True(value);
			});
		}

		private static SqlExpression Predicate(SqlExpression a, SqlExpression b, Func<Dictionary<string, object>, List<Dictionary<string, object>>, object> eval)
		{
			return new SqlExpression(SqlType.Bit, 1, eval) { Aggregate = a.Aggregate || b.Aggregate };
		}

		private SqlExpression Comparison(SqlTable table)
		{
			SqlExpression left = Additive(table);
			if (Peek.Is("IS"))
			{
				position++;
				bool not = Peek.Is("NOT");
				if (not)
					position++;
				Expect("NULL");
				return Predicate(left, left, (row, group) => (left.Eval(row, group) == null) != not);
			}
			string op = Peek.Kind == SqlToken.Symbol ? Peek.Text : "";
			if (op != "=" && op != "<>" && op != "!=" && op != "<" && op != ">" && op != "<=" && op != ">=")
				return left;
			position++;
			SqlExpression right = Additive(table);
			return Predicate(left, right, (row, group) =>
			{
				object a = left.Eval(row, group), b = right.Eval(row, group);
				if (a == null || b == null)
					return null;
				int c = Compare(a, b);
				switch (op)
				{
					case "=": return c == 0;
					case "<": return c < 0;
					case ">": return c > 0;
					case "<=": return c <= 0;
					case ">=": return c >= 0;
					default: return c != 0;
				}
			});
		}

		private SqlExpression Additive(SqlTable table)
		{
			SqlExpression left = Multiplicative(table);
			while (Peek.Kind == SqlToken.Symbol && "+-&|^".Contains(Peek.Text))
			{
				string op = tokens[position++].Text;
				left = Arithmetic(left, Multiplicative(table), op);
			}
			return left;
		}

		private SqlExpression Multiplicative(SqlTable table)
		{
			SqlExpression left = Unary(table);
			while (Peek.Kind == SqlToken.Symbol && "*/%".Contains(Peek.Text))
			{
				string op = tokens[position++].Text;
				left = Arithmetic(left, Unary(table), op);
			}
			return left;
		}

		private SqlExpression Unary(SqlTable table)
		{
			if (Peek.IsSymbol("-") || Peek.IsSymbol("~"))
			{
				string op = tokens[position++].Text;
				SqlExpression inner = Unary(table);
				SqlExpression zero = new SqlExpression(inner.Type == SqlType.BigInt ? SqlType.BigInt : SqlType.Int, 4, (r, g) => 0);
				return op == "-" ? Arithmetic(zero, inner, "-") : Arithmetic(inner, new SqlExpression(SqlType.Int, 4, (r, g) => -1), "^");
			}
			if (Peek.IsSymbol("+"))
				position++;
			return Primary(table);
		}

		private static SqlExpression Arithmetic(SqlExpression left, SqlExpression right, string op)
		{
			bool aggregate = left.Aggregate || right.Aggregate;
			if (op == "+" && (left.Type == SqlType.NVarChar || right.Type == SqlType.NVarChar))
			{
				return new SqlExpression(SqlType.NVarChar, Math.Min(4000, left.Length + right.Length), (row, group) =>
				{
					object a = left.Eval(row, group), b = right.Eval(row, group);
					if (a == null || b == null)
						return null;
					if (IsNumber(a) != IsNumber(b))
						return Convert.ToInt64(Coerce(a, SqlType.BigInt)) + Convert.ToInt64(Coerce(b, SqlType.BigInt));
					return Convert.ToString(a, CultureInfo.InvariantCulture) + Convert.ToString(b, CultureInfo.InvariantCulture);
				}) { Aggregate = aggregate };
			}
			SqlType type = left.Type == SqlType.BigInt || right.Type == SqlType.BigInt ? SqlType.BigInt : SqlType.Int;
			return new SqlExpression(type, type == SqlType.BigInt ? 8 : 4, (row, group) =>
			{
				object a = left.Eval(row, group), b = right.Eval(row, group);
				if (a == null || b == null)
					return null;
				long x = Convert.ToInt64(Coerce(a, SqlType.BigInt)), y = Convert.ToInt64(Coerce(b, SqlType.BigInt));
				if ((op == "/" || op == "%") && y == 0)
					throw new SqlErrorException(8134, 16, 1, "Divide by zero error encountered.");
				long result;
				switch (op)
				{
					case "+": result = x + y; break;
					case "-": result = x - y; break;
					case "*": result = x * y; break;
					case "/": result = x / y; break;
					case "%": result = x % y; break;
					case "&": result = x & y; break;
					case "|": result = x | y; break;
					default: result = x ^ y; break;
				}
				return Coerce(result, type);
			}) { Aggregate = aggregate };
		}

		private SqlExpression Primary(SqlTable table)
		{
			SqlToken token = Peek;
			if (token.Kind == SqlToken.Number)
			{
				position++;
				long number;
				if (!long.TryParse(token.Text, NumberStyles.None, CultureInfo.InvariantCulture, out number))
					throw SqlErrorException.Syntax(token.Text);
				if (number <= int.MaxValue)
					return new SqlExpression(SqlType.Int, 4, (r, g) => (int)number);
				return new SqlExpression(SqlType.BigInt, 8, (r, g) => number);
			}
			if (token.Kind == SqlToken.String)
			{
				position++;
				return new SqlExpression(SqlType.NVarChar, Math.Max(1, token.Text.Length), (r, g) => token.Text);
			}
			if (token.Is("NULL"))
			{
				position++;
				return new SqlExpression(SqlType.Int, 4, (r, g) => null);
			}
			if (token.Kind == SqlToken.Variable)
			{
				position++;
				return Variable(token.Text);
			}
			if (token.IsSymbol("("))
			{
				position++;
				SqlExpression inner = Expression(table);
				ExpectSymbol(")");
				return inner;
			}
			if (token.Is("CAST"))
			{
				position++;
				ExpectSymbol("(");
				SqlExpression inner = Expression(table);
				Expect("AS");
				int length;
				SqlType type = TypeName(out length);
				ExpectSymbol(")");
				return new SqlExpression(type, length, (row, group) => Coerce(inner.Eval(row, group), type)) { Aggregate = inner.Aggregate, Name = inner.Name };
			}
			if (token.Kind == SqlToken.Word && !IsReserved(token) && PeekAt(1).IsSymbol("("))
			{
				position += 2;
				return Function(token.Text, table);
			}
			if (token.Kind == SqlToken.Word && !IsReserved(token))
			{
				string[] name = ObjectName();
				if (table == null || (name[1].Length > 0 && !name[1].Equals(table.Name, StringComparison.OrdinalIgnoreCase)) || table.Find(name[2]) == null)
					throw new SqlErrorException(207, 16, 1, string.Format("Invalid column name '{0}'.", name[2]));
				return Column(table, name[2]);
			}
			throw Unexpected(token);
		}

		private static SqlExpression Column(SqlTable table, string name)
		{
			ResultColumn column = table.Find(name);
			return new SqlExpression(column.Type, column.Length, (row, group) =>
			{
				if (row == null)
					throw new SqlErrorException(8120, 16, 1, string.Format("Column '{0}.{1}' is invalid in the select list because it is not contained in either an aggregate function or the GROUP BY clause.", table.Name, column.Name));
				object value;
				return row.TryGetValue(column.Name, out value) ? value : null;
			}) { Name = column.Name };
		}

		private SqlType TypeName(out int length)
		{
			string name = Word().Text.ToLowerInvariant();
			length = 30;
			if (Peek.IsSymbol("("))
			{
				position++;
				if (Peek.Is("MAX"))
				{
					position++;
					length = 4000;
				}
				else if (Peek.Kind == SqlToken.Number)
					length = int.Parse(tokens[position++].Text, CultureInfo.InvariantCulture);
				else
					throw Unexpected(Peek);
				ExpectSymbol(")");
			}
			switch (name)
			{
				case "int": length = 4; return SqlType.Int;
				case "bigint": length = 8; return SqlType.BigInt;
				case "smallint": length = 2; return SqlType.SmallInt;
				case "tinyint": length = 1; return SqlType.TinyInt;
				case "sysname": length = 128; return SqlType.NVarChar;
				case "nvarchar": case "varchar": case "nchar": case "char": return SqlType.NVarChar;
				case "varbinary": case "binary": return SqlType.VarBinary;
				default:
					throw new SqlErrorException(243, 16, 1, string.Format("Type {0} is not a defined system type.", name));
			}
		}

		private SqlExpression Variable(string name)
		{
			if (name.StartsWith("@@"))
			{
				switch (name.ToUpperInvariant())
				{
					case "@@VERSION":
						return new SqlExpression(SqlType.NVarChar, 300, (r, g) => string.Format(CultureInfo.InvariantCulture,
							"SQL Server stand-in for this project's tests - {0}.{1}.{2}.0 (X64)\n\tTDS on 127.0.0.1, databases from {3}\n\t{4}",
							TdsConnection.VersionMajor, TdsConnection.VersionMinor, TdsConnection.VersionBuild, Server.DataFolder, Environment.OSVersion));
					case "@@SERVERNAME":
						return new SqlExpression(SqlType.NVarChar, 128, (r, g) => session.ServerName);
					case "@@SPID":
						return new SqlExpression(SqlType.SmallInt, 2, (r, g) => (short)session.Spid);
					case "@@TRANCOUNT":
						return new SqlExpression(SqlType.Int, 4, (r, g) => 0);
				}
				throw SqlErrorException.Syntax(name);
			}
			RpcParameter parameter;
			if (!variables.TryGetValue(name, out parameter))
				throw new SqlErrorException(137, 15, 2, string.Format("Must declare the scalar variable \"{0}\".", name));
			object value = parameter.Value;
			SqlType type = parameter.Type == SqlType.Bit ? SqlType.Int : parameter.Type;
			string text = value as string;
			return new SqlExpression(type, text != null ? Math.Max(1, text.Length) : 8, (r, g) => Coerce(value, type));
		}

		private List<SqlExpression> Arguments(SqlTable table, bool star)
		{
			List<SqlExpression> arguments = new List<SqlExpression>();
			if (star && Peek.IsSymbol("*") && PeekAt(1).IsSymbol(")"))
			{
				position += 2;
				return arguments;
			}
			if (Peek.IsSymbol(")"))
			{
				position++;
				return arguments;
			}
			while (true)
			{
				arguments.Add(Expression(table));
				if (!Peek.IsSymbol(","))
					break;
				position++;
			}
			ExpectSymbol(")");
			return arguments;
		}

		private static void Count(string function, List<SqlExpression> arguments, int min, int max)
		{
			if (arguments.Count < min || arguments.Count > max)
				throw new SqlErrorException(174, 15, 1, string.Format("The {0} function requires {1} argument(s).", function.ToLowerInvariant(), min == max ? min.ToString() : min + " to " + max));
		}

		private static string Text(SqlExpression expression, Dictionary<string, object> row, List<Dictionary<string, object>> group)
		{
			object value = expression.Eval(row, group);
			return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private SqlExpression Function(string name, SqlTable table)
		{
			string upper = name.ToUpperInvariant();
			List<SqlExpression> args = Arguments(table, upper == "COUNT");
			switch (upper)
			{
				case "SUM":
				{
					Count(upper, args, 1, 1);
					SqlExpression inner = args[0];
					SqlType type = inner.Type == SqlType.BigInt ? SqlType.BigInt : SqlType.Int;
					return new SqlExpression(type, type == SqlType.BigInt ? 8 : 4, (row, group) =>
					{
						long sum = 0;
						bool any = false;
						foreach (Dictionary<string, object> r in group ?? new List<Dictionary<string, object>> { row })
						{
							object value = inner.Eval(r, null);
							if (value != null)
							{
								sum += Convert.ToInt64(Coerce(value, SqlType.BigInt));
								any = true;
							}
						}
						return any ? Coerce(sum, type) : null;
					}) { Aggregate = true };
				}
				case "COUNT":
				{
					Count(upper, args, 0, 1);
					SqlExpression inner = args.Count == 1 ? args[0] : null;
					return new SqlExpression(SqlType.Int, 4, (row, group) =>
						(group ?? new List<Dictionary<string, object>> { row }).FindAll(r => inner == null || inner.Eval(r, null) != null).Count) { Aggregate = true };
				}
				case "ISNULL":
				{
					Count(upper, args, 2, 2);
					SqlExpression value = args[0], replacement = args[1];
					return new SqlExpression(value.Type, value.Length, (row, group) => Coerce(value.Eval(row, group) ?? replacement.Eval(row, group), value.Type)) { Aggregate = value.Aggregate || replacement.Aggregate };
				}
				case "OBJECT_ID":
				{
					Count(upper, args, 1, 2);
					SqlExpression objectName = args[0];
					return new SqlExpression(SqlType.Int, 4, (row, group) => ObjectId(Text(objectName, row, group)));
				}
				case "DB_NAME":
				{
					Count(upper, args, 0, 1);
					return new SqlExpression(SqlType.NVarChar, 128, (row, group) =>
					{
						if (args.Count == 0)
							return session.Database;
						object id = args[0].Eval(row, group);
						return id == null ? null : Server.DatabaseNames().Find(d => DatabaseId(d) == Convert.ToInt64(Coerce(id, SqlType.BigInt)));
					});
				}
				case "DB_ID":
				{
					Count(upper, args, 0, 1);
					return new SqlExpression(SqlType.SmallInt, 2, (row, group) =>
					{
						string database = Server.FindDatabase(args.Count == 0 ? session.Database : Text(args[0], row, group));
						return database == null ? null : (object)DatabaseId(database);
					});
				}
				case "DATABASEPROPERTYEX":
				{
					Count(upper, args, 2, 2);
					return new SqlExpression(SqlType.NVarChar, 128, (row, group) => DatabasePropertyEx(Text(args[0], row, group), Text(args[1], row, group)));
				}
				case "DATABASEPROPERTY":
				{
					Count(upper, args, 2, 2);
					return new SqlExpression(SqlType.Int, 4, (row, group) => DatabaseProperty(Text(args[0], row, group), Text(args[1], row, group)));
				}
				case "SERVERPROPERTY":
				{
					Count(upper, args, 1, 1);
					return new SqlExpression(SqlType.NVarChar, 128, (row, group) => ServerProperty(Text(args[0], row, group)));
				}
				case "IS_SRVROLEMEMBER":
				{
					Count(upper, args, 1, 2);
					return new SqlExpression(SqlType.Int, 4, (row, group) =>
					{
						string login = args.Count > 1 ? Text(args[1], row, group) : session.User;
						return RoleMember(Text(args[0], row, group), login);
					});
				}
			}
			throw new SqlErrorException(195, 15, 10, string.Format("'{0}' is not a recognized built-in function name.", name));
		}

		/// <summary>
		/// The id of a table or procedure, or null. The compression test procedures live in master;
		/// the compatibility views sysdatabases and sysfiles are in every database.
		/// </summary>
		private object ObjectId(string text)
		{
			if (text == null)
				return null;
			string[] name;
			SqlEngine parser = new SqlEngine(session, writer, interrupted);
			try
			{
				parser.tokens = SqlTokenizer.Tokenize(text);
				name = parser.ObjectName();
				if (parser.Peek.Kind != SqlToken.End)
					return null;
			}
			catch (SqlErrorException)
			{
				return null;
			}
			string database = Server.FindDatabase(name[0] ?? session.Database);
			string schema = name[1].ToLowerInvariant();
			string objectName = name[2].ToLowerInvariant();
			if (database == null || (schema != "" && schema != "dbo" && schema != "sys"))
				return null;
			bool view = objectName == "sysdatabases" || objectName == "sysfiles";
			bool procedure = database.Equals("master", StringComparison.OrdinalIgnoreCase) && (objectName == "sqbtest" || objectName == "sqbteststatus" || objectName == "sqbtestcancel");
			if (!view && !procedure)
				return null;
			// A stable id from the name: positive for the procedures, negative for system views, as on a server.
			int hash = 17;
			foreach (char c in objectName)
				hash = unchecked(hash * 31 + c);
			hash = (hash & 0x3FFFFFFF) | 1;
			return view ? -hash : hash;
		}

		private object DatabasePropertyEx(string name, string property)
		{
			string database = Server.FindDatabase(name);
			if (database == null || property == null)
				return null;
			switch (property.ToUpperInvariant())
			{
				case "STATUS": return "ONLINE";
				case "UPDATEABILITY": return Server.IsReadOnly(database) ? "READ_ONLY" : "READ_WRITE";
				case "USERACCESS": return "MULTI_USER";
				case "COLLATION": return "SQL_Latin1_General_CP1_CI_AS";
				default: return null;
			}
		}

		private object DatabaseProperty(string name, string property)
		{
			string database = Server.FindDatabase(name);
			if (database == null || property == null)
				return null;
			switch (property.ToUpperInvariant())
			{
				case "ISREADONLY": return Server.IsReadOnly(database) ? 1 : 0;
				case "ISINSTANDBY":
				case "ISOFFLINE":
				case "ISSUSPECT":
				case "ISINLOAD":
				case "ISINRECOVERY":
				case "ISEMERGENCYMODE":
				case "ISSHUTDOWN":
				case "ISSINGLEUSER":
				case "ISDBOONLY":
					return 0;
				default: return null;
			}
		}

		private object ServerProperty(string property)
		{
			switch ((property ?? "").ToUpperInvariant())
			{
				case "PRODUCTVERSION": return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.0", TdsConnection.VersionMajor, TdsConnection.VersionMinor, TdsConnection.VersionBuild);
				case "PRODUCTLEVEL": return "RTM";
				case "MACHINENAME":
				case "SERVERNAME": return session.ServerName;
				case "COLLATION": return "SQL_Latin1_General_CP1_CI_AS";
				case "ISINTEGRATEDSECURITYONLY": return "0";
				default: return null;
			}
		}

		/// <summary>The stand-in's one login is a sysadmin; other logins are unknown.</summary>
		private object RoleMember(string role, string login)
		{
			if (role == null || login == null || !login.Equals(Server.Login, StringComparison.Ordinal))
				return null;
			switch (role.ToLowerInvariant())
			{
				case "sysadmin":
				case "public":
					return 1;
				case "serveradmin":
				case "securityadmin":
				case "processadmin":
				case "setupadmin":
				case "bulkadmin":
				case "diskadmin":
				case "dbcreator":
					return 0;
				default:
					return null;
			}
		}
	}
}
