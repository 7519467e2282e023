using System;
using System.Collections.Generic;

/// <summary>
/// Two-way map between alias names and types; each name and each type can be registered only once.
/// </summary>
internal sealed class TypeNameRegistry : ITypeBinder
{
    // type name hashed against type
    private readonly IDictionary<string, Type> _aliasType = new Dictionary<string, Type>();
    // Type hashed against alias - this allows us to perform a 2-way mapping between the types
    private readonly IDictionary<Type, string> _typeAlias = new Dictionary<Type, string>();

    public bool AddType(string name, Type type)
    {
        var addedType = false;
        // A pair is added only when neither the name nor the type is already present, so the two
        // maps stay matched one to one.
        if (!_aliasType.ContainsKey(name) && !_typeAlias.ContainsKey(type))
        {
            _aliasType.Add(name, type);
            _typeAlias.Add(type, name);
            addedType = true;
        }

        // True only when the pair was added.
        return addedType;
    }

    public Type ResolveName(string name)
    {
        Type alias;
        // Returns null for an unknown name; a null name makes the dictionary throw.
        _aliasType.TryGetValue(name, out alias);
        return alias;
    }

    public string ResolveType(Type type)
    {
        string alias;
        // Returns null for an unregistered type.
        _typeAlias.TryGetValue(type, out alias);
        return alias;
    }
}
