/*
 * Holds the data shared by every XSD component read from a row (ids, name, namespace and
 * collection ids, status bits, default text) and the naming logic used when components are
 * written. ReadComponent picks the subclass from the symbol_space column, the subclass
 * constructors fill these fields from the same row, and CloneByType or Clone copy a component
 * field by field. Components whose id is below 65536 are named with a fixed schema prefix from
 * their namespace id. The others are named through the NamespaceContextBase, so their names depend
 * on which names the context has collected by the time Write runs.
 */
using System;
using System.Data;

/// <summary>
/// Here Clone throws and Write does nothing; the six subclasses that ReadComponent creates override
/// both.
/// </summary>
internal class SchemaComponent
{
    #region Protected Fields

    /// <summary>
    /// The xml_component_id of this component
    /// </summary>
    protected readonly int ComponentKey;
    /// <summary>
    /// The base xml_component_id
    /// </summary>
    protected int BaseComponentKey;
    /// <summary>
    /// The scoping xml_component_id
    /// </summary>
    protected int ScopeKey;
    /// <summary>
    /// The xml_collection_id that this component is within
    /// </summary>
    protected readonly int CollectionKey;
    /// <summary>
    /// Whether the component is qualified
    /// </summary>
    protected readonly bool QualifiedFlag;
    protected QualifiedNameReference TypeInfoValue;
    protected ComponentPlacement ScopeValue;
    /// <summary>
    /// The bit mask of the status of this component
    /// </summary>
    protected readonly int StatusBits;
    /// <summary>
    /// The xml_namespace_id this component is within
    /// </summary>
    protected readonly int NamespaceKey;
    private bool DirtyFlag;
    protected bool ReferencedFlag;
    private bool MarkedFlag;
    protected readonly string NameValue = "";
    protected readonly string DefaultText = "";
    /// <summary>
    /// Starts at 1 for every constructor; the copy constructor carries it over.
    /// </summary>
    protected int Ordinal = 1;

    #endregion //Protected Fields

    #region Constructors

    protected SchemaComponent(AbstractDataReader reader)
    {
        // The component id is the only column read with true and a -1 fallback; the others pass
        // false and fall back to the values given, such as 1 for namespace and collection ids and
        // 0 for status.
        ComponentKey = AbstractDataReader.GetInt32(reader, "xml_component_id", true, -1);
        BaseComponentKey = AbstractDataReader.GetInt32(reader, "base_xml_component_id", false, 0);
        ScopeKey = AbstractDataReader.GetInt32(reader, "scoping_xml_component_id", false, 0);
        NameValue = AbstractDataReader.GetString2(reader, "name", false, null);
        QualifiedFlag = AbstractDataReader.GetInt32(reader, "is_qualified", false, 0) == 1;
        StatusBits = AbstractDataReader.GetInt32(reader, "status", false, 0);
        NamespaceKey = AbstractDataReader.GetInt32(reader, "xml_namespace_id", false, 1);
        CollectionKey = AbstractDataReader.GetInt32(reader, "xml_collection_id", false, 1);
        // EscapeXmlText returns null for null, so a default read as null stays null, which the
        // Write methods use to fall back to the scope's default; a present value is escaped once
        // here and written as is.
        DefaultText = XmlEscaper.EscapeXmlText(AbstractDataReader.GetString2(reader, "defval", false, null));
    }

    /// <summary>
    /// Copies every field, including the mutable flags and Ordinal, so a clone writes exactly as
    /// its source did until either is changed.
    /// </summary>
    protected SchemaComponent(SchemaComponent comp)
    {
        ComponentKey = comp.ComponentKey;
        BaseComponentKey = comp.BaseComponentKey;
        ScopeKey = comp.ScopeKey;
        NameValue = comp.NameValue;
        TypeInfoValue = comp.TypeInfoValue;
        QualifiedFlag = comp.QualifiedFlag;
        ScopeValue = comp.ScopeValue;
        NamespaceKey = comp.NamespaceKey;
        StatusBits = comp.StatusBits;
        DirtyFlag = comp.DirtyFlag;
        CollectionKey = comp.CollectionKey;
        DefaultText = comp.DefaultText;
        ReferencedFlag = comp.ReferencedFlag;
        MarkedFlag = comp.MarkedFlag;
        this.Ordinal = comp.Ordinal;
    }

    /// <summary>
    /// Used for components made in code: only the id is set, so name and default text keep their
    /// empty initial values, the other ids, flags and status are zero, and Scope reports null.
    /// </summary>
    internal SchemaComponent(int componentId)
    {
        ComponentKey = componentId;
    }

    #endregion //Constructors

    #region Internal Properties

    /// <summary>
    /// Component ID to determine the order of components when being extracted
    /// </summary>
    internal int Order
    {
        get
        {
            return this.Ordinal;
        }
        set
        {
            this.Ordinal = value;
        }
    }

    internal bool IsMarked
    {
        get
        {
            return MarkedFlag;
        }
        set
        {
            MarkedFlag = value;
        }
    }

    /// <summary>
    /// The xml_collection_id
    /// </summary>
    internal int CollectionId
    {
        get
        {
            return CollectionKey;
        }
    }

    /// <summary>
    /// The xml_namespace_id
    /// </summary>
    internal int NamespaceId
    {
        get
        {
            return NamespaceKey;
        }
    }

    internal bool IsReferenced
    {
        get
        {
            return ReferencedFlag;
        }
        set
        {
            ReferencedFlag = value;
        }
    }

    internal bool IsDirty
    {
        get
        {
            return DirtyFlag;
        }
        set
        {
            DirtyFlag = value;
        }
    }

    /// <summary>
    /// Tests status bit 2; SchemaType writes it as mixed content.
    /// </summary>
    internal bool HasSecondaryStatus
    {
        get
        {
            return (StatusBits & 2) == 2;
        }
    }

    /// <summary>
    /// Denotes whether this component does not have a parent
    /// </summary>
    internal bool IsTopLevel
    {
        get
        {
            return ScopeKey == 0;
        }
    }

    internal bool IsQualified
    {
        get
        {
            return QualifiedFlag;
        }
    }

    internal ComponentPlacement Scope
    {
        get
        {
            // A component with no scoping id reports no scope even if ScopeValue was set, so
            // top-level components skip occurrence attributes and scope defaults.
            if (ScopeKey == 0)
                return null;
            else
                return ScopeValue;
        }
        set
        {
            ScopeValue = value;
        }
    }

    internal string Name
    {
        get
        {
            return NameValue;
        }
    }

    internal int BaseId
    {
        get
        {
            return BaseComponentKey;
        }
        set
        {
            BaseComponentKey = value;
        }
    }

    internal int ScopeId
    {
        get
        {
            return ScopeKey;
        }
        set
        {
            ScopeKey = value;
        }
    }

    internal int ComponentId
    {
        get
        {
            return ComponentKey;
        }
    }

    internal QualifiedNameReference TypeInfo
    {
        get
        {
            return TypeInfoValue;
        }
        set
        {
            TypeInfoValue = value;
        }
    }

    #endregion //Internal Properties

    #region Internal Methods

    internal string QualifiedName(bool full, NamespaceContextBase context)
    {
        string result;
        // Ids below 65536 always get the fixed prefix for their namespace id, whatever full says.
        if (this.ComponentId < 65536)
        {
            result = NamespaceContextBase.GetSchemaPrefixWithColon(this.NamespaceId) + this.Name;
        }
        else
        {
            // A user component is prefixed only when full is false, it is qualified, and it is
            // either a reference or its name was registered as locally defined; every other path
            // returns the bare name.
            if (!full && QualifiedFlag)
            {
                if (this.IsReferenced || context.IsLocalDefined(this.Name))
                {
                    // A non-reference element is left unprefixed even when qualified.
                    if (GetType() == typeof(SchemaElement) && !this.IsReferenced)
                    {
                        result = this.Name;
                        return (result);
                    }
                    string s = context.GetNamespacePrefix(this.CollectionId, this.NamespaceId);
                    if (!string.IsNullOrEmpty(s))
                    {
                        int ind;
                        // Only the text after the first colon of the context's prefix string is
                        // used: for a prefix string such as "xmlns:t" and name Order the result is
                        // "t:Order". A prefix string without a colon gives the bare name.
                        if ((ind = s.IndexOf(':')) != -1)
                        {
                            result = s.Substring(ind + 1) + ":" + this.Name;
                            return (result);
                        }
                    }
                    result = this.Name;
                    return (result);
                }
            }
            result = this.Name;
        }
        return (result);
    }

    /// <summary>
    /// The attribute of this component that carries its name
    /// </summary>
    internal string ReferenceAttributeName()
    {
        if (this.IsReferenced)
            return "ref";
        else
            return "name";
    }

    internal static SchemaComponent CloneByType(SchemaComponent component)
    {
        // Matches exact runtime types and returns null for anything else, including a plain
        // SchemaComponent.
        if (component.GetType() == typeof(SchemaElement))
            return new SchemaElement((SchemaElement)component);
        if (component.GetType() == typeof(ModelGroup))
            return new ModelGroup((ModelGroup)component);
        if (component.GetType() == typeof(SchemaType))
            return new SchemaType((SchemaType)component);
        if (component.GetType() == typeof(Wildcard))
            return new Wildcard((Wildcard)component);
        if (component.GetType() == typeof(SchemaAttribute))
            return new SchemaAttribute((SchemaAttribute)component);
        if (component.GetType() == typeof(AttributeGroup))
            return new AttributeGroup((AttributeGroup)component);
        return null;
    }

    internal static SchemaComponent ReadComponent(AbstractDataReader reader, NamespaceContextBase context)
    {
        // The symbol space letter picks the subclass; an unknown letter yields null, so callers
        // must handle a null component.
        char symbolSpace = AbstractDataReader.GetChar(reader, "symbol_space", true, '\0');
        switch (symbolSpace)
        {
            case 'A':
                return new SchemaAttribute(reader, context);
            case 'E':
                return new SchemaElement(reader, context);
            case 'G':
                return new AttributeGroup(reader, context);
            case 'M':
                return new ModelGroup(reader, context);
            case 'T':
                return new SchemaType(reader, context);
            case 'N':
                return new Wildcard(reader, context);
            default:
                return null;
        }
    }

    internal virtual SchemaComponent Clone()
    {
        throw new NotSupportedException();
    }

    internal virtual void Write(WriteContext writeInformation)
    {
    }

    #endregion //Internal Methods
}
