using System;

/// <summary>
/// Walks the format changes of one line of text: MoveTo sets the start, and each GetNextFormat
/// call loads CurrentFormat with the next change before maxChar.
/// </summary>
internal interface FormatEnumeratorBase
{
    ColorRange CurrentFormat
    {
        get;
    }

    void MoveTo(int charIndex);

    bool GetNextFormat(int maxChar);
}
