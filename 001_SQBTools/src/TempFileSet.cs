using System;

/// <summary>
/// A TempFileRegistry whose files take the set's prefix and no extension.
/// </summary>
internal class TempFileSet : TempFileRegistry
{
    public TempFileSet(string preFix) : base(preFix)
    {
    }

    public string GetTempFile()
    {
        return CreateFile();
    }
}
