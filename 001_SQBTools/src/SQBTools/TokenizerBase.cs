/*
 * Reads SQL text one token per NextToken call from a character source. It uses the current
 * character and a one-character lookahead to choose the token kind, then advances the source to
 * the token's last character. The caller gets only the category; the token's text is whatever the
 * source consumed. Quoted strings, bracketed names and comments run to their closing delimiter or
 * to the end of input, and words get their category from SqlKeywords.
 */
using System.Text;

namespace SQBTools
{
    internal abstract class TokenizerBase
    {
        internal readonly ICharSource charSource;
        protected TokenizerBase(ICharSource charSource)
        {
            this.charSource = charSource;
        }

        /// <summary>
        /// Expects the source to sit on the previous token's last character, or before the first
        /// one. Each token consumes at least one character, so repeated calls reach End, which
        /// comes only when no character is left.
        /// </summary>
        public KeywordCategory NextToken()
        {
            if (!charSource.MoveNext())
            {
                return KeywordCategory.End;
            }
            char ps = charSource.Current;
            char ra = charSource.Next;
            switch (ps)
            {
            case '\t':
            case '\n':
            case '\r':
            case ' ':
                {
                    SkipWhitespace();
                    return KeywordCategory.Whitespace;
                }
            case '"':
                {
                    SkipDoubleQuoted();
                    return KeywordCategory.Quote;
                }
            case '\'':
                {
                    SkipQuoted();
                    return KeywordCategory.Quote;
                }
            case '[':
                {
                    SkipBracketed();
                    return KeywordCategory.Normal;
                }
            }

            // Checked before IsWordChar, since 'N' is a word character, so N'abc' becomes one
            // Quote token.
            if (ps == 'N' && ra == '\'')
            {
                charSource.MoveNext();
                SkipQuoted();
                return KeywordCategory.Quote;
            }
            // Comment checks come before IsSymbol because '/' and '-' are symbols on their own.
            if ((ps == '/') & (ra == '*'))
            {
                charSource.MoveNext();
                SkipBlockComment();
                return KeywordCategory.Comment;
            }
            if ((ps == '-') & (ra == '-'))
            {
                charSource.MoveNext();
                SkipLineComment();
                return KeywordCategory.Comment;
            }
            // Checked before IsWordChar, which also accepts digits; ".5" starts a number, while
            // any other '.' is a Symbol.
            if (IsDigit(ps) || (ps == '.' && IsDigit(ra)))
            {
                SkipNumber();
                return KeywordCategory.Normal;
            }
            // Symbols are single characters, so "<=" yields two tokens.
            if (IsSymbol(ps))
            {
                return KeywordCategory.Symbol;
            }
            if (IsWordChar(ps))
            {
                string se = ReadWord();
                return SqlKeywords.GetCategory(se);
            }
            // Any other character, such as '#' or a non-ASCII letter, is a one-character Normal
            // token.
            return KeywordCategory.Normal;
        }

        private static bool IsSymbol(char ps)
        {
            switch (ps)
            {
            case '(':
            case ')':
            case '*':
            case '+':
            case ',':
            case '-':
            case '.':
            case '/':
            case ':':
            case ';':
            case '<':
            case '=':
            case '>':
                {
                    return true;
                }
            default:
                {
                    return false;
                }
            }

        }

        private static bool IsWordChar(char ps)
        {
            // The '@'..'Z' range takes in '@' and the capital letters, so a name like @id reads as
            // one word.
            return ((ps >= '@' && ps <= 'Z') | (ps >= 'a' && ps <= 'z') | (ps >= '0' && ps <= '9') | ps == '_');
        }

        private static bool IsDigit(char ps)
        {
            return (ps >= '0' && ps <= '9');
        }

        private void SkipNumber()
        {
            // Takes digits and dots in any order, so "1.2.3" is one token, while "1e5" splits into
            // "1" and the word "e5".
            do
            {
                if (!IsDigit(charSource.Next) && charSource.Next != '.')
                {
                    break;
                }
            } while (charSource.MoveNext());
        }

        private string ReadWord()
        {
            var ps = new StringBuilder();
            while (true)
            {
                // Only the first 1024 characters reach the keyword lookup; the source still
                // consumes the whole word, so the token text stays complete.
                if (ps.Length < 1024)
                {
                    ps.Append(charSource.Current);
                }
                if (!IsWordChar(charSource.Next))
                {
                    break;
                }
                if (!charSource.MoveNext())
                {
                    ps.Append(charSource.Current);
                    break;
                }
            }
            return ps.ToString();
        }

        private void SkipDoubleQuoted()
        {
            while (charSource.MoveNext())
            {
                if (charSource.Current == '"')
                {
                    // A doubled quote is an escape: both are consumed and the string goes on, so
                    // "a""b" is one token; an unclosed string runs to the end.
                    if (charSource.Next != '"')
                    {
                        break;
                    }
                    charSource.MoveNext();
                }
            }
        }

        private void SkipQuoted()
        {
            while (charSource.MoveNext())
            {
                if (charSource.Current == '\'')
                {
                    if (charSource.Next != '\'')
                    {
                        break;
                    }
                    charSource.MoveNext();
                }
            }
        }

        private void SkipBlockComment()
        {
            while (charSource.MoveNext())
            {
                if (charSource.Current == '*' && charSource.Next == '/')
                {
                    charSource.MoveNext();
                    break;
                }
                if (charSource.Current == '/' && charSource.Next == '*')
                {
                    charSource.MoveNext();
                    SkipBlockComment();
                }
            }
        }

        private void SkipLineComment()
        {
            while (charSource.MoveNext())
            {
                // The '\n' belongs to the comment, so with "\r\n" endings both characters are
                // consumed.
                if (charSource.Current == '\n')
                {
                    break;
                }
                else if (charSource.Current == '\r' && charSource.Next != '\n')
                {
                    charSource.MoveNext();
                    break;
                }
            }
        }

        private void SkipBracketed()
        {
            while (charSource.MoveNext())
            {
                // "]]" inside brackets is an escaped bracket, as in [a]]b].
                if (charSource.Current == ']')
                {
                    if (charSource.Next != ']')
                    {
                        break;
                    }
                    charSource.MoveNext();
                }
            }
        }

        private void SkipWhitespace()
        {
            while (true)
            {
                char ps = charSource.Next;
                // Peeks before consuming, so the token ends on its last whitespace character; at
                // the end of input the '\n' sentinel makes MoveNext fail, which ends the loop.
                if (!(ps == ' ' || ps == '\n' || ps == '\r' || ps == '\t') || !charSource.MoveNext())
                {
                    break;
                }
            }
        }
    }
}
