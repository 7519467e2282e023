// A stand-in for SQL Server for this project's programs and tests: one token of T-SQL text.
namespace SqlServerStub
{
	internal class SqlToken
	{
		public const char Word = 'w', String = 's', Number = 'n', Variable = 'v', Symbol = 'y', End = 'e';

		public SqlToken(char kind, string text, bool quoted)
		{
			Kind = kind;
			Text = text;
			Quoted = quoted;
		}

		public char Kind { get; private set; }
		/// <summary>The value: a word without its brackets, a string without its quotes.</summary>
		public string Text { get; private set; }
		/// <summary>A bracketed or double-quoted identifier (never a keyword).</summary>
		public bool Quoted { get; private set; }

		public bool Is(string keyword)
		{
			return Kind == Word && !Quoted && string.Equals(Text, keyword, System.StringComparison.OrdinalIgnoreCase);
		}

		public bool IsSymbol(string symbol)
		{
			return Kind == Symbol && Text == symbol;
		}

		public override string ToString()
		{
			return Kind == End ? "" : Text;
		}
	}
}
