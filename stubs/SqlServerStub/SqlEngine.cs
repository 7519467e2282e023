// A stand-in for SQL Server for this project's programs and tests: runs the T-SQL batches and RPC
// requests of one request. It knows what the programs send: SELECT (with FROM sysdatabases/sysfiles,
// WHERE, ORDER BY, SUM, CAST and the functions OBJECT_ID, DATABASEPROPERTY and DATABASEPROPERTYEX),
// USE, and the compression test procedures in master (by RPC, or named at the start of a batch).
// Batches sent to a user database that are not plain queries (a recovery script) are appended to
// <data>/<database>.log. Anything else gets an ERROR token.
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

		private readonly Session session;
		private readonly TdsWriter writer;
		private readonly Func<bool> interrupted;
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

		public void Fail(SqlErrorException error)
		{
			writer.Error(error, session.ServerName);
			writer.Done(depth > 0 ? TdsWriter.DoneProcToken : TdsWriter.DoneToken, 0, 0, 0);
		}

		private void Done(ushort command, long rows, bool counted)
		{
			writer.Done(depth > 0 ? TdsWriter.DoneInProcToken : TdsWriter.DoneToken, counted ? TdsWriter.DoneCount : (ushort)0, command, counted ? rows : 0);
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
				// Only SELECT, USE and a procedure named as the first statement are accepted.
				// EXEC, SET, INSERT and every other statement give a syntax error here, where SQL
				// Server runs them.
				if (token.Is("SELECT"))
					statements.Add(ParseSelect());
				else if (token.Is("USE"))
					statements.Add(ParseUse());
				else if (statements.Count == 0 && token.Kind == SqlToken.Word && !IsReserved(token))
				{
					query = false;
					statements.Add(ParseExec());
				}
				else
					throw Unexpected(token);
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

		/// <summary>procedure [argument, ...]: a procedure called by name, its arguments literals.</summary>
		private Action ParseExec()
		{
			int start = position;
			string[] name = ObjectName();
			string written = string.Join("", tokens.GetRange(start, position - start).ConvertAll(t => t.Quoted ? "[" + t.Text + "]" : t.Text).ToArray());
			List<Func<RpcParameter>> arguments = new List<Func<RpcParameter>>();
			if (Peek.Kind != SqlToken.End && !Peek.IsSymbol(";") && !StartsStatement(Peek))
			{
				while (true)
				{
					SqlExpression value = Primary(null);
					arguments.Add(() => new RpcParameter(value.Eval(null, null)));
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
			return token.Is("SELECT") || token.Is("USE");
		}

		// ---- procedures ----

		private void CallProcedure(string written, string[] name, List<RpcParameter> arguments)
		{
			string database = name[0] == null ? session.Database : Server.FindDatabase(name[0]);
			string schema = name[1];
			string procedure = name[2].ToLowerInvariant();
			bool inMaster = database != null && schema.Length == 0 && database.Equals("master", StringComparison.OrdinalIgnoreCase);
			// Only sqbtest, sqbteststatus and sqbtestcancel in master are found. Any other
			// procedure gives error 2812 here, where SQL Server runs every procedure that exists.
			if (inMaster && (procedure == "sqbtest" || procedure == "sqbteststatus"))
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

		// ---- SELECT ----

		private Action ParseSelect()
		{
			position++;
			SqlTable table = FindFrom();
			List<SqlExpression> items = new List<SqlExpression>();
			while (true)
			{
				SqlExpression item = Expression(table);
				if (Peek.Is("AS"))
				{
					position++;
					item.Name = Word().Text;
				}
				else if (Peek.Kind == SqlToken.Word && !IsReserved(Peek))
					item.Name = tokens[position++].Text;
				items.Add(item);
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
			List<SqlExpression> order = new List<SqlExpression>();
			// Keys sort ascending only. ASC or DESC after a key is left unread and then rejected
			// as a syntax error, unlike SQL Server, which accepts both.
			if (Peek.Is("ORDER"))
			{
				position++;
				Expect("BY");
				while (true)
				{
					order.Add(Expression(table));
					if (!Peek.IsSymbol(","))
						break;
					position++;
				}
			}
			return () => RunSelect(items, table, where, order);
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
			bool system = schema.Length == 0 || schema.Equals("dbo", StringComparison.OrdinalIgnoreCase);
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
					new ResultColumn("status", SqlType.Int, 4)
				}, () =>
				{
					database();
					List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
					foreach (string db in Server.DatabaseNames())
					{
						Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
						row["name"] = db;
						// 1024 = read only; the other bits of the analyzer's mask (loading, offline) never apply to a file.
						row["status"] = Server.IsReadOnly(db) ? 1024 : 0;
						rows.Add(row);
					}
					return rows;
				});
			}
			if (system && name[2].Equals("sysfiles", StringComparison.OrdinalIgnoreCase))
			{
				// sysfiles has only the size column here. SQL Server's also has columns such as
				// fileid, name, filename, maxsize and growth, so selecting those gives error 207
				// here.
				return new SqlTable("sysfiles", new[] { new ResultColumn("size", SqlType.Int, 4) }, () => Server.Files(database()));
			}
			string written = (given == null ? "" : given + ".") + (schema.Length > 0 || given != null ? schema + "." : "") + name[2];
			throw new SqlErrorException(208, 16, 1, string.Format("Invalid object name '{0}'.", written));
		}

		private void RunSelect(List<SqlExpression> items, SqlTable table, SqlExpression where, List<SqlExpression> order)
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
					foreach (SqlExpression key in order)
					{
						int result = Compare(key.Eval(a.Value, null), key.Eval(b.Value, null));
						if (result != 0)
							return result;
					}
					return a.Key.CompareTo(b.Key);
				});
				foreach (KeyValuePair<int, Dictionary<string, object>> row in numbered)
					output.Add(items.ConvertAll(i => i.Eval(row.Value, null)).ToArray());
			}
			ResultColumn[] columns = items.ConvertAll(i => new ResultColumn(i.Name ?? "", i.Type, i.Length)).ToArray();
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
			long number = Convert.ToInt64(value, CultureInfo.InvariantCulture);
			if (type == SqlType.BigInt)
				return number;
			if (number > int.MaxValue || number < int.MinValue)
				throw new SqlErrorException(8115, 16, 2, "Arithmetic overflow error converting expression to data type int.");
			return (int)number;
		}

		private static bool IsNumber(object value)
		{
			return value is int || value is long;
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
			return Comparison(table);
		}

		private static SqlExpression Predicate(SqlExpression a, SqlExpression b, Func<Dictionary<string, object>, List<Dictionary<string, object>>, object> eval)
		{
			return new SqlExpression(SqlType.Bit, 1, eval) { Aggregate = a.Aggregate || b.Aggregate };
		}

		private SqlExpression Comparison(SqlTable table)
		{
			SqlExpression left = Additive(table);
			// = is the only comparison parsed. <, >, <>, AND, OR and NOT are not, though SQL
			// Server accepts them in WHERE and elsewhere.
			if (!Peek.IsSymbol("="))
				return left;
			position++;
			SqlExpression right = Additive(table);
			return Predicate(left, right, (row, group) =>
			{
				object a = left.Eval(row, group), b = right.Eval(row, group);
				if (a == null || b == null)
					return null;
				return Compare(a, b) == 0;
			});
		}

		private SqlExpression Additive(SqlTable table)
		{
			SqlExpression left = Multiplicative(table);
			// & is the only operator at this level. + and - are not parsed here, unlike SQL
			// Server.
			while (Peek.IsSymbol("&"))
			{
				string op = tokens[position++].Text;
				left = Arithmetic(left, Multiplicative(table), op);
			}
			return left;
		}

		private SqlExpression Multiplicative(SqlTable table)
		{
			SqlExpression left = Primary(table);
			// * is the only multiplicative operator. / and % are not parsed here, unlike SQL
			// Server.
			while (Peek.IsSymbol("*"))
			{
				string op = tokens[position++].Text;
				left = Arithmetic(left, Primary(table), op);
			}
			return left;
		}

		private static SqlExpression Arithmetic(SqlExpression left, SqlExpression right, string op)
		{
			bool aggregate = left.Aggregate || right.Aggregate;
			SqlType type = left.Type == SqlType.BigInt || right.Type == SqlType.BigInt ? SqlType.BigInt : SqlType.Int;
			return new SqlExpression(type, type == SqlType.BigInt ? 8 : 4, (row, group) =>
			{
				object a = left.Eval(row, group), b = right.Eval(row, group);
				if (a == null || b == null)
					return null;
				long x = Convert.ToInt64(Coerce(a, SqlType.BigInt)), y = Convert.ToInt64(Coerce(b, SqlType.BigInt));
				return Coerce(op == "*" ? x * y : x & y, type);
			}) { Aggregate = aggregate };
		}

		private SqlExpression Primary(SqlTable table)
		{
			SqlToken token = Peek;
			if (token.Kind == SqlToken.Number)
			{
				position++;
				int number;
				// An integer literal too large for int is a syntax error here, where SQL Server
				// gives it a wider numeric type.
				if (!int.TryParse(token.Text, NumberStyles.None, CultureInfo.InvariantCulture, out number))
					throw SqlErrorException.Syntax(token.Text);
				return new SqlExpression(SqlType.Int, 4, (r, g) => number);
			}
			if (token.Kind == SqlToken.String)
			{
				position++;
				return new SqlExpression(SqlType.NVarChar, Math.Max(1, token.Text.Length), (r, g) => token.Text);
			}
			if (token.Is("CAST"))
			{
				position++;
				ExpectSymbol("(");
				SqlExpression inner = Expression(table);
				Expect("AS");
				// The programs cast only to bigint.
				string type = Word().Text;
				// Any type other than bigint gives error 243 here, even where SQL Server defines
				// it, such as int or nvarchar.
				if (!type.Equals("bigint", StringComparison.OrdinalIgnoreCase))
					throw new SqlErrorException(243, 16, 1, string.Format("Type {0} is not a defined system type.", type));
				ExpectSymbol(")");
				return new SqlExpression(SqlType.BigInt, 8, (row, group) => Coerce(inner.Eval(row, group), SqlType.BigInt)) { Aggregate = inner.Aggregate, Name = inner.Name };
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

		private List<SqlExpression> Arguments(SqlTable table)
		{
			List<SqlExpression> arguments = new List<SqlExpression>();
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
			List<SqlExpression> args = Arguments(table);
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
						foreach (Dictionary<string, object> r in group)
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
				case "OBJECT_ID":
				{
					Count(upper, args, 1, 1);
					SqlExpression objectName = args[0];
					return new SqlExpression(SqlType.Int, 4, (row, group) => ObjectId(Text(objectName, row, group)));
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
			}
			// Only these four built-in functions exist here. Every other one, COUNT or ISNULL
			// included, gives error 195, where SQL Server evaluates it.
			throw new SqlErrorException(195, 15, 10, string.Format("'{0}' is not a recognized built-in function name.", name));
		}

		/// <summary>The id of one of the compression test procedures in master, or null.</summary>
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
			string objectName = name[2].ToLowerInvariant();
			// Only the three test procedures in master get an id here. SQL Server returns the id
			// of any existing object, and it assigns that id rather than deriving it from the
			// name.
			if (database == null || name[1].Length > 0 || !database.Equals("master", StringComparison.OrdinalIgnoreCase)
				|| (objectName != "sqbtest" && objectName != "sqbteststatus" && objectName != "sqbtestcancel"))
				return null;
			// A stable positive id from the name, as a server gives its procedures.
			int hash = 17;
			foreach (char c in objectName)
				hash = unchecked(hash * 31 + c);
			return (hash & 0x3FFFFFFF) | 1;
		}

		private object DatabasePropertyEx(string name, string property)
		{
			string database = Server.FindDatabase(name);
			if (database == null || property == null)
				return null;
			switch (property.ToUpperInvariant())
			{
				case "STATUS": return "ONLINE";
				// Properties other than Status give null here, where SQL Server also answers ones
				// such as Recovery, Updateability and Collation.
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
				// IsInStandBy is always 0 and other properties give null here. SQL Server reports
				// a database in standby as 1 and answers properties such as IsAutoClose.
				case "ISINSTANDBY": return 0;
				default: return null;
			}
		}
	}
}
