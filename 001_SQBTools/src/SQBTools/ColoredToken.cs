/*
 * Pairs a piece of token text with a display colour; the colour is fixed at construction, while
 * the text can be replaced afterwards.
 */
using System.Drawing;

namespace SQBTools
{
    internal class ColoredToken
    {
        private readonly Color color;
        private string text;
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        public Color Color
        {
            get
            {
                return color;
            }
        }

        public ColoredToken(string s, Color c)
        {
            text = s;
            color = c;
        }

        public override string ToString()
        {
            // Puts the colour name in angle brackets before the text, e.g. Blue with "select"
            // gives "<Blue>select".
            return '<' + color.Name + '>' + text;
        }
    }
}
