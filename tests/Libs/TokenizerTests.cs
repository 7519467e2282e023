/*
 * Runs SyntaxTokenizer over one short SQL line that packs in a line comment, a bracketed name with
 * an escaped bracket, a Unicode string with a doubled quote, nested block comments and a number
 * starting with a dot. The first test pulls categories one at a time until End and skips
 * whitespace. The second enumerates coloured tokens and checks that their texts join back into the
 * exact input.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using SQBTools;
using Xunit;

namespace Tests.Libs
{
    public class TokenizerTests
    {
        private const string Sql = "SELECT count(*) FROM sysobjects -- all\nWHERE [my]]name] = N'it''s' /* x /* y */ */ AND id>.5";

        [Fact]
        public void TokenKindsOfShortSql()
        {
            var tokenizer = new SyntaxTokenizer(Sql);
            var kinds = new List<KeywordCategory>();
            KeywordCategory kind;
            while ((kind = tokenizer.NextToken()) != KeywordCategory.End)
            {
                if (kind != KeywordCategory.Whitespace)
                {
                    kinds.Add(kind);
                }
            }

            // The nested block comment yields a single Comment token, so it ends only at the outer
            // close. After it, AND counts as Operator, id as None, > as Symbol and .5 as Normal.
            Assert.Equal(new[]
            {
                KeywordCategory.Keyword, KeywordCategory.Function, KeywordCategory.Symbol, KeywordCategory.Symbol,
                KeywordCategory.Symbol, KeywordCategory.Keyword, KeywordCategory.SystemTable, KeywordCategory.Comment,
                KeywordCategory.Keyword, KeywordCategory.Normal, KeywordCategory.Symbol, KeywordCategory.Quote,
                KeywordCategory.Comment, KeywordCategory.Operator, KeywordCategory.None, KeywordCategory.Symbol,
                KeywordCategory.Normal
            }, kinds.ToArray());
        }

        [Fact]
        public void ColouredTokensJoinBackIntoTheText()
        {
            var text = new StringBuilder();
            var colours = new Dictionary<string, Color>();
            foreach (ColoredToken token in new SyntaxTokenizer(Sql))
            {
                text.Append(token.Text);
                // A later token with the same text overwrites an earlier one; each key checked
                // below occurs once.
                colours[token.Text] = token.Color;
            }

            Assert.Equal(Sql, text.ToString());
            Assert.Equal(Color.Blue, colours["SELECT"]);
            Assert.Equal(Color.Red, colours["N'it''s'"]);
            Assert.Equal(Color.Black, colours["[my]]name]"]);
        }
    }
}
