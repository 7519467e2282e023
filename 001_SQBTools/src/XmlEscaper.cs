/*
 * Escapes text for XML content or a double-quoted attribute value; null is returned as null.
 */
using System;

internal static class XmlEscaper
{
    #region Internal Methods

    internal static string EscapeXmlText(string unescaped)
    {
        if (unescaped == null)
        {
            return null;
        }

        // Ampersands go first so the entities added later are not escaped again.
        string escaped = unescaped.Replace("&", "&amp;");
        escaped = escaped.Replace("\n", "&#xA;");
        escaped = escaped.Replace("<", "&lt;");
        escaped = escaped.Replace(">", "&gt;");
        escaped = escaped.Replace("'", "&apos;");
        escaped = escaped.Replace("\"", "&quot;");

        return escaped;
    }

    #endregion //Internal Methods
}
