using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Text helpers for console output: joining lists and wrapping text to the console width.
/// </summary>
internal static class TextFormatter
{
    /// <summary>
    /// The items' text joined by separator, for example "a, b, c".
    /// </summary>
    public static string Join<T>(IEnumerable<T> items, string separator)
    {
        return Join(items, string.Empty, separator);
    }

    /// <summary>
    /// Each item's text after prefix, joined by separator; "/" and ", " give "/a, /b".
    /// </summary>
    public static string Join<T>(IEnumerable<T> items, string prefix, string separator)
    {
        StringBuilder text = new StringBuilder();
        foreach (T item in items)
        {
            if (text.Length > 0)
            {
                text.Append(separator);
            }
            text.Append(prefix).Append(item);
        }
        return text.ToString();
    }

    /// <summary>
    /// Breaks text into lines at spaces so that no line, with its indent, reaches width (the last
    /// column is left free, so the console does not wrap on its own); a word longer than a line is
    /// cut. Every line, the first included, starts with indent spaces. Existing line breaks are
    /// kept; the result has no final line break.
    /// </summary>
    public static string Wrap(string text, int width, int indent)
    {
        if (text == null)
        {
            return string.Empty;
        }
        string pad = new string(' ', indent);
        int room = Math.Max(width - 1 - indent, 1);
        List<string> lines = new List<string>();
        foreach (string paragraph in text.Replace("\r\n", "\n").Split('\n'))
        {
            StringBuilder line = new StringBuilder();
            foreach (string word in paragraph.Split(' '))
            {
                string rest = word;
                if (line.Length > 0 && line.Length + 1 + rest.Length > room)
                {
                    lines.Add(pad + line);
                    line.Length = 0;
                }
                while (rest.Length > room)
                {
                    lines.Add(pad + rest.Substring(0, room));
                    rest = rest.Substring(room);
                }
                if (line.Length > 0)
                {
                    line.Append(' ');
                }
                line.Append(rest);
            }
            lines.Add(pad + line);
        }
        return string.Join(Environment.NewLine, lines.ToArray());
    }
}
