/*
 * Byte and string helpers. DecodeUtf7Lenient decodes UTF-7 while keeping every '+' byte literal,
 * DecodeAsciiOrLatin1 maps each byte to one character, and EscapeSqlQuotes doubles single quotes
 * for a SQL string literal.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

internal static class TextEncoding
{
    /// <summary>
    /// Adds the index just past each '+' byte and returns the list's count.
    /// </summary>
    private static int Collat(byte[] B, ICollection<int> Points)
    {
        for (int i = 0; i < B.Length; i++)
            if (B[i] == 0x2b)
                Points.Add(i + 1);
        return Points.Count;
    }


    internal static string DecodeUtf7Lenient(byte[] B)
    {
        IList<int> I = new List<int>(10);

        int x = Collat(B, I);

        if (x == 0)
            return (new UTF7Encoding().GetString(B));

        byte[] result = new byte[x + B.Length];

        int I1 = 0;
        int I2 = 0;

        // A '-' is inserted after each '+', and UTF-7 reads "+-" as a literal '+'. For example,
        // bytes "a+b" become "a+-b" and decode to "a+b".
        foreach (int p in I)
        {
            if (p > I1)
                Buffer.BlockCopy(B, I1, result, I2, p - I1);

            I2 += (p - I1);
            result[I2] = 0x2d;
            I2++;

            I1 = p;
        }


        if (I1 != B.Length)
            Buffer.BlockCopy(B, I1, result, I2, B.Length - I1);

        return (new UTF7Encoding().GetString(result));
    }


    internal static string DecodeAsciiOrLatin1(byte[] identifierName)
    {
        if (identifierName == null || identifierName.Length == 0)
            return "";

        StringBuilder sb = new StringBuilder(identifierName.Length);
        ASCIIEncoding ae = new ASCIIEncoding();
        for (int i = 0; i < identifierName.Length; i++)
        {
            // Bytes 128 to 255 become the characters U+0080 to U+00FF, the Latin-1 mapping.
            if (identifierName[i] < 128)
                sb.Append(ae.GetString(identifierName, i, 1)[0]);
            else
                sb.Append((char)identifierName[i]);
        }

        return (sb.ToString());
    }

    internal static string EscapeSqlQuotes(string targetString)
    {
        if (targetString == null)
            return (null);
        else
            return (targetString.Replace("'", "''"));
    }
}
