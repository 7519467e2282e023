using System;

/// <summary>
/// The named values an IDataSource writes and reads back (XmlSerializer writes them as elements).
/// </summary>
internal interface DataFormatter
{
    void Write(string name, string value);

    void Write(string name, int value);

    void Write(string name, long value);

    void Write(string name, bool value);

    void Write(string name, DateTime value);

    void WriteEncrypted(string name, string value);

    void Write(string name, Type type, object obj, int versionId);

    string ReadString(string name, bool isOptional);

    int ReadInt(string name, bool isOptional);

    long ReadInt64(string name, bool isOptional);

    bool ReadBool(string name, bool isOptional);

    DateTime ReadDateTime(string name, bool isOptional);

    object ReadObject(string name, bool isOptional);
}
