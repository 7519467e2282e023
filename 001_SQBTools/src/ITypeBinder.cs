using System;

/// <summary>
/// Maps the type names written into serialized files to types and back.
/// </summary>
internal interface ITypeBinder
{
    bool AddType(string name, Type type);

    /// <summary>
    /// The type registered under name, or null.
    /// </summary>
    Type ResolveName(string name);

    /// <summary>
    /// The name registered for type, or null.
    /// </summary>
    string ResolveType(Type type);
}
