/*
 * Holds an immutable token category with a start offset and a length, both long, describing a span
 * of characters rather than its text.
 */
namespace SQBTools
{
    internal class TokenSpan
    {
        private readonly KeywordCategory wordType;
        private readonly long start;
        private readonly long length;
        public long Start
        {
            get
            {
                return start;
            }
        }

        public long Length
        {
            get
            {
                return length;
            }
        }

        public KeywordCategory WordType
        {
            get
            {
                return wordType;
            }
        }

        internal TokenSpan(KeywordCategory wordType, long start, long length)
        {
            this.wordType = wordType;
            this.start = start;
            this.length = length;
        }

        public override string ToString()
        {
            // Example: Keyword starting at 12 with length 6 formats as "<Keyword>12+6".
            return "<" + wordType + ">" + start + "+" + length;
        }
    }
}
