// A stand-in for SQL Server for this project's programs and tests: splits T-SQL text into tokens
// (words, [bracketed] and "quoted" identifiers, 'strings' and N'strings', numbers, @variables,
// symbols), dropping comments.
using System.Collections.Generic;
using System.Text;

namespace SqlServerStub
{
	internal static class SqlTokenizer
	{
		public static List<SqlToken> Tokenize(string sql)
		{
			List<SqlToken> tokens = new List<SqlToken>();
			int i = 0;
			while (i < sql.Length)
			{
				char c = sql[i];
				if (char.IsWhiteSpace(c))
					i++;
				else if (c == '-' && Next(sql, i) == '-')
				{
					while (i < sql.Length && sql[i] != '\n')
						i++;
				}
				else if (c == '/' && Next(sql, i) == '*')
				{
					int end = sql.IndexOf("*/", i + 2);
					if (end < 0)
						throw new SqlErrorException(113, 15, 1, "Missing end comment mark '*/'.");
					i = end + 2;
				}
				else if (c == '\'' || ((c == 'N' || c == 'n') && Next(sql, i) == '\''))
				{
					if (c != '\'')
						i++;
					tokens.Add(new SqlToken(SqlToken.String, Quoted(sql, ref i, '\'', '\''), false));
				}
				else if (c == '[')
					tokens.Add(new SqlToken(SqlToken.Word, Quoted(sql, ref i, '[', ']'), true));
				else if (c == '"')
					tokens.Add(new SqlToken(SqlToken.Word, Quoted(sql, ref i, '"', '"'), true));
				else if (char.IsDigit(c) || (c == '.' && char.IsDigit(Next(sql, i))))
				{
					int start = i;
					// Only digits and dots are read, so 0x1F becomes the number 0 and the word
					// x1F, and 1E5 becomes 1 and E5, where SQL Server reads each as one constant.
					while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.'))
						i++;
					tokens.Add(new SqlToken(SqlToken.Number, sql.Substring(start, i - start), false));
				}
				else if (c == '@' || c == '#' || c == '_' || char.IsLetter(c))
				{
					int start = i;
					i++;
					while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$'))
						i++;
					string word = sql.Substring(start, i - start);
					tokens.Add(new SqlToken(c == '@' ? SqlToken.Variable : SqlToken.Word, word, false));
				}
				else
				{
					string two = i + 1 < sql.Length ? sql.Substring(i, 2) : "";
					if (two == "<>" || two == "!=" || two == "<=" || two == ">=")
					{
						tokens.Add(new SqlToken(SqlToken.Symbol, two, false));
						i += 2;
					}
					else if (",().=<>+-*/%&|^;~".IndexOf(c) >= 0)
					{
						tokens.Add(new SqlToken(SqlToken.Symbol, c.ToString(), false));
						i++;
					}
					else
						throw SqlErrorException.Syntax(c.ToString());
				}
			}
			tokens.Add(new SqlToken(SqlToken.End, "", false));
			return tokens;
		}

		private static char Next(string sql, int i)
		{
			return i + 1 < sql.Length ? sql[i + 1] : '\0';
		}

		/// <summary>Reads from the opening quote to the closing one; a doubled closing quote stands for itself.</summary>
		private static string Quoted(string sql, ref int i, char open, char close)
		{
			int start = i;
			StringBuilder value = new StringBuilder();
			i++;
			while (true)
			{
				if (i >= sql.Length)
					throw new SqlErrorException(105, 15, 1, string.Format("Unclosed quotation mark after the character string '{0}'.", sql.Substring(start + 1)));
				if (sql[i] == close)
				{
					if (Next(sql, i) == close)
					{
						value.Append(close);
						i += 2;
						continue;
					}
					i++;
					return value.ToString();
				}
				value.Append(sql[i++]);
			}
		}
	}
}
