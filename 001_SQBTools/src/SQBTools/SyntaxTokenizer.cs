/*
 * Splits SQL text from a string, a stream or a character enumerator into coloured tokens. Each
 * input is wrapped in a private character source that gives the current character, a one-character
 * lookahead that reads as '\n' past the end, and the characters consumed since the last word
 * boundary. The base tokenizer advances that same source by one token per NextToken call.
 * Enumeration then reads the consumed text as the token, colours it by category and sets a new
 * boundary. The source is never rewound, so a later enumeration continues from wherever the last
 * one stopped, and after a full pass it yields nothing.
 */
namespace SQBTools
{
    internal partial class SyntaxTokenizer : TokenizerBase, System.Collections.Generic.IEnumerable<ColoredToken>
    {
        /// <summary>
        /// This is the object the base class holds as charSource, kept with its buffered type so
        /// enumeration can turn buffering on and read and reset the word.
        /// </summary>
        private readonly SyntaxTokenizer.IBufferedCharSource bufferedSource;
        /// <summary>
        /// A word is every character consumed since the last ClearWord, with its start and length
        /// counted in characters from the start of the input.
        /// </summary>
        private interface IBufferedCharSource : ICharSource
        {
            bool BufferingEnabled
            {
                get;
                set;
            }

            long CurrentWordStart
            {
                get;
            }

            long CurrentWordLength
            {
                get;
            }

            string CurrentWord
            {
                get;
            }

            /// <summary>
            /// Makes the current position the end of the previous word, so the next word begins
            /// with the next character consumed.
            /// </summary>
            void ClearWord();
        }

        /// <summary>
        /// Slices words straight from the array by position, so BufferingEnabled is stored but
        /// never consulted and words have no length cap.
        /// </summary>
        private class StringCharSource : SyntaxTokenizer.IBufferedCharSource
        {
            private readonly char[] chars;
            /// <summary>
            /// -1 before the first MoveNext, so CurrentWordStart begins at 0.
            /// </summary>
            private long position = -1L;
            private long wordEnd = -1L;
            private bool bufferingEnabled;
            private volatile bool reachedEnd;
            public StringCharSource(string m_String)
            {
                chars = m_String.ToCharArray();
            }

            public bool MoveNext()
            {
                if (position + 1L >= chars.Length)
                {
                    reachedEnd = true;
                    return false;
                }
                position++;
                return true;
            }

            public char Current
            {
                get
                {
                    return chars[(int) position];
                }
            }

            public char Next
            {
                get
                {
                    // Past the end the lookahead reads as '\n', which is not a word, digit or
                    // delimiter character, so lookahead loops stop there without a separate end
                    // check.
                    if (position + 1L >= chars.Length)
                    {
                        return '\n';
                    }
                    return chars[(int) (position + 1L)];
                }
            }

            public bool BufferingEnabled
            {
                get
                {
                    return bufferingEnabled;
                }
                set
                {
                    bufferingEnabled = value;
                }
            }

            public long CurrentWordStart
            {
                get
                {
                    return wordEnd + 1L;
                }
            }

            public long CurrentWordLength
            {
                get
                {
                    return position - wordEnd;
                }
            }

            public string CurrentWord
            {
                get
                {
                    if (reachedEnd)
                    {
                        // Pins position to the last index once the end has been seen.
                        position = chars.Length - 1;
                    }
                    // Example: for "ab cd" after consuming "ab", wordEnd is -1 and position is 1,
                    // giving "ab"; after ClearWord, wordEnd is 1 and the space has start 2 and
                    // length 1.
                    return new string(chars, (int)(wordEnd + 1L), (int)(position - wordEnd));
                }
            }

            public void ClearWord()
            {
                wordEnd = position;
            }
        }

        /// <summary>
        /// Reads one character ahead: next holds the upcoming character, or '\n' once the
        /// enumerator is exhausted, so Next works without advancing anything.
        /// </summary>
        private class EnumeratorCharSource : SyntaxTokenizer.IBufferedCharSource
        {
            private readonly System.Collections.Generic.IEnumerator<char> reader;
            private char current;
            private char next;
            private System.Text.StringBuilder buffer = new System.Text.StringBuilder();
            private long wordEnd = -1L;
            private long position = -1L;
            private bool atEnd;
            private bool bufferingEnabled;
            public EnumeratorCharSource(System.Collections.Generic.IEnumerator<char> m_Reader)
            {
                reader = m_Reader;
                // Primes the lookahead; an empty enumerator sets atEnd at once, so the first
                // MoveNext returns false.
                if (reader.MoveNext())
                {
                    next = reader.Current;
                    return;
                }
                next = '\n';
                atEnd = true;
            }

            public bool MoveNext()
            {
                if (atEnd)
                {
                    return false;
                }
                position += 1L;
                current = next;
                // Keeps only characters consumed while buffering is on, up to 1048576 per word; a
                // longer word comes back truncated from CurrentWord, while CurrentWordLength still
                // counts all of it.
                if (bufferingEnabled && buffer.Length < 1048576)
                {
                    buffer.Append(current);
                }
                // atEnd is set while the last character is being consumed, so this call still
                // returns true and only the next one returns false.
                if (!reader.MoveNext())
                {
                    atEnd = true;
                    next = '\n';
                }
                else
                {
                    next = reader.Current;
                }
                return true;
            }

            public char Current
            {
                get
                {
                    return current;
                }
            }

            public char Next
            {
                get
                {
                    return next;
                }
            }

            public long CurrentWordLength
            {
                get
                {
                    return position - wordEnd;
                }
            }

            public string CurrentWord
            {
                get
                {
                    // Built from the buffer, not from positions, so characters consumed while
                    // buffering was off are absent.
                    return buffer.ToString(0, buffer.Length);
                }
            }

            public void ClearWord()
            {
                if (bufferingEnabled)
                {
                    buffer = new System.Text.StringBuilder();
                }
                wordEnd = position;
            }

            public bool BufferingEnabled
            {
                get
                {
                    return bufferingEnabled;
                }
                set
                {
                    bufferingEnabled = value;
                }
            }

            public long CurrentWordStart
            {
                get
                {
                    return wordEnd + 1L;
                }
            }
        }

        /// <summary>
        /// Uses the same one-ahead scheme over a StreamReader on the given stream; Read gives one
        /// UTF-16 code unit as an int, or -1 at the end, which is replaced by 10 ('\n') as the
        /// lookahead sentinel.
        /// </summary>
        private class StreamCharSource : SyntaxTokenizer.IBufferedCharSource
        {
            private readonly System.IO.StreamReader reader;
            private int next;
            private char current;
            private System.Text.StringBuilder buffer = new System.Text.StringBuilder();
            private long wordEnd = -1L;
            private long position = -1L;
            private bool atEnd;
            private bool bufferingEnabled;
            public StreamCharSource(System.IO.Stream stream)
            {
                reader = new System.IO.StreamReader(stream);
                next = reader.Read();
                if (next == -1)
                {
                    next = 10;
                    atEnd = true;
                }
            }

            public bool MoveNext()
            {
                if (atEnd)
                {
                    return false;
                }
                position += 1L;
                // next is never -1 here, because -1 is replaced by 10 whenever it is read.
                current = (char) next;
                if (bufferingEnabled && buffer.Length < 1048576)
                {
                    buffer.Append(current);
                }
                next = reader.Read();
                if (next == -1)
                {
                    atEnd = true;
                    next = 10;
                }
                return true;
            }

            public char Current
            {
                get
                {
                    return current;
                }
            }

            public char Next
            {
                get
                {
                    return (char) next;
                }
            }

            public long CurrentWordLength
            {
                get
                {
                    return position - wordEnd;
                }
            }

            public string CurrentWord
            {
                get
                {
                    return buffer.ToString(0, buffer.Length);
                }
            }

            public void ClearWord()
            {
                if (bufferingEnabled)
                {
                    buffer = new System.Text.StringBuilder();
                }
                wordEnd = position;
            }

            public bool BufferingEnabled
            {
                get
                {
                    return bufferingEnabled;
                }
                set
                {
                    bufferingEnabled = value;
                }
            }

            public long CurrentWordStart
            {
                get
                {
                    return wordEnd + 1L;
                }
            }
        }

        /// <summary>
        /// Each public constructor wraps its input in the matching character source and chains to
        /// the private constructor.
        /// </summary>
        public SyntaxTokenizer(string stringSource) : this(new StringCharSource(stringSource))
        {
        }

        public SyntaxTokenizer(System.IO.Stream streamSource) : this(new StreamCharSource(streamSource))
        {
        }

        public SyntaxTokenizer(System.Collections.Generic.IEnumerator<char> charSource) : this(new EnumeratorCharSource(charSource))
        {
        }

        /// <summary>
        /// The base and this class share one source object, so both see the same position.
        /// </summary>
        private SyntaxTokenizer(SyntaxTokenizer.IBufferedCharSource source) : base(source)
        {
            bufferedSource = source;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Each call starts a new ReadTokens pass over the same, unrewound source.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ColoredToken> GetEnumerator()
        {
            return this.ReadTokens();
        }

        /// <summary>
        /// Yields every token up to the end, whitespace and comments included, so the texts join
        /// back into the source; each token takes the colour of its kind.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ColoredToken> ReadTokens()
        {
            // Buffering has to be on before the first token is consumed, or the stream and
            // enumerator sources would give empty text.
            bufferedSource.BufferingEnabled = true;
            // Sets the boundary at the current position (-1 on a fresh source), so the first
            // token's text starts with its first character.
            bufferedSource.ClearWord();
            KeywordCategory category;
            while ((category = NextToken()) != KeywordCategory.End)
            {
                // CurrentWord is read before ClearWord, so the text is exactly what NextToken
                // consumed for this token.
                yield return new ColoredToken(bufferedSource.CurrentWord, GetColor(category));
                bufferedSource.ClearWord();
            }
        }

        /// <summary>
        /// Whitespace, Normal, Symbol and any other unlisted category fall to Black. NextToken
        /// itself returns Quote, Comment and Symbol; the other coloured categories can only come
        /// from SqlKeywords.GetCategory.
        /// </summary>
        private static System.Drawing.Color GetColor(KeywordCategory category)
        {
            switch (category)
            {
            case KeywordCategory.Keyword:
                return System.Drawing.Color.Blue;
            case KeywordCategory.Function:
                return System.Drawing.Color.Magenta;
            case KeywordCategory.SystemProcedure:
                return System.Drawing.Color.DarkRed;
            case KeywordCategory.SystemTable:
                return System.Drawing.Color.Green;
            case KeywordCategory.Operator:
                return System.Drawing.Color.Gray;
            case KeywordCategory.Comment:
                return System.Drawing.Color.DarkGreen;
            case KeywordCategory.Quote:
                return System.Drawing.Color.Red;
            default:
                return System.Drawing.Color.Black;
            }
        }
    }
}
