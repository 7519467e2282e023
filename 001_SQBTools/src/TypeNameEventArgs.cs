/*
 * Event data pairing a name with a type. The one-argument constructors leave the other value null,
 * and the public setters let a receiver fill it in.
 */
using System;

internal class TypeNameEventArgs : EventArgs
{
    private string _name;
    private Type _type;
    private bool _handled;

    public TypeNameEventArgs(string name) : this(name, null) {}
    public TypeNameEventArgs(Type type) : this(null, type) {}
    public TypeNameEventArgs(string name, Type type)
    {
        _name = name;
        _type = type;
    }

    /// <summary>
    /// Starts false and changes only when a receiver sets it.
    /// </summary>
    public bool IsHandled
    {
        get { return _handled; }
        set { _handled = value; }
    }

    public Type Type
    {
        get { return _type; }
        set { _type = value; }
    }

    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }
}
