namespace SQBTools
{
    /// <summary>
    /// Characters read one at a time, with a one-character lookahead.
    /// </summary>
    internal interface ICharSource
    {
        /// <summary>
        /// Steps to the next character; false at the end of the text.
        /// </summary>
        bool MoveNext();

        char Current
        {
            get;
        }

        /// <summary>
        /// The character after Current, without moving.
        /// </summary>
        char Next
        {
            get;
        }
    }
}
