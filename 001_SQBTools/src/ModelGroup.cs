/// <summary>
/// Writes a model group as XSD. A named group is wrapped in an xsd:group tag, and its kind
/// character picks the inner compositor: 'A' for xsd:all, 'C' for xsd:choice, 'S' for xsd:sequence
/// and 'B' for none. Groups come either from a data row or from CreateSequence, which builds an
/// unnamed sequence with a fresh negative id. Write is called once to open and once to close, and
/// both calls must see the same Depth, Name and IsReferenced for start and end tags to match.
/// </summary>
internal sealed class ModelGroup : SchemaComponent
{
    #region Private Fields

    //The type of model group
    internal char GroupKindValue;

    private readonly NamespaceContextBase cache;

    /// <summary>
    /// Shared by all instances; CreateSequence hands out its value and then decrements it, so
    /// synthetic groups get -1, -2, -3 and so on.
    /// </summary>
    private static int currentNewComponentId = -1;

    #endregion //Private Fields

    #region Internal Constructors & Destructors

    internal ModelGroup(AbstractDataReader reader, NamespaceContextBase cache)
        : base(reader)
    {
        this.cache = cache;
    }

    private ModelGroup(int componentId, char modelGroupType, NamespaceContextBase cache)
        : base(componentId)
    {
        this.GroupKindValue = modelGroupType;
        this.cache = cache;
    }

    internal ModelGroup(ModelGroup smg)
        : base(smg)
    {
        GroupKindValue = smg.GroupKindValue;
        this.cache = smg.cache;
    }

    #endregion //Internal Constructors & Destructors

    #region Internal Methods

    internal static SchemaComponent CreateSequence(NamespaceContextBase cache)
    {
        return new ModelGroup(currentNewComponentId--, 'S', cache);
    }

    internal override SchemaComponent Clone()
    {
        return new ModelGroup(this);
    }

    internal override void Write(WriteContext writeInformation)
    {
        // Only a named group gets the xsd:group wrapper; an unnamed one, such as a group from
        // CreateSequence whose name keeps its empty initial value, writes just its compositor.
        bool needClosingTag = !string.IsNullOrEmpty(Name);
        //Just write the start of this component
        if (!writeInformation.IsClosing)
        {
            if (needClosingTag)
            {
                writeInformation.Writer.AppendText("<xsd:group " + this.ReferenceAttributeName() + "=\"" + this.QualifiedName(!this.IsReferenced, cache) + "\"");
                // A reference is written as one self-closing xsd:group tag carrying the occurrence
                // attributes, so no compositor start tag is written for it.
                if (this.IsReferenced)
                {
                    if (Scope != null)
                    {
                        Scope.WriteOccurrenceAttributes(writeInformation, 7);
                    }
                    writeInformation.Writer.AppendText(" />");
                    return;
                }
                writeInformation.Writer.AppendText(">");
            }

            int addition = 0;
            switch (GroupKindValue)
            {
                case 'A':
                    writeInformation.Writer.AppendText("<xsd:all");
                    addition = 2;
                    break;
                // Kind 'B' writes no compositor in either call and skips the occurrence
                // attributes.
                case 'B':
                    return;
                case 'C':
                    writeInformation.Writer.AppendText("<xsd:choice");
                    addition = 3 + 4;
                    break;
                case 'S':
                    writeInformation.Writer.AppendText("<xsd:sequence");
                    addition = 3 + 4;
                    break;
            }
            if (Scope != null)
            {
                Scope.WriteOccurrenceAttributes(writeInformation, addition);
            }
            // At depth 0 the compositor self-closes, and the closing call then writes no
            // compositor end tag.
            if (writeInformation.Depth == 0)
            {
                writeInformation.Writer.AppendText(" />");
            }
            else
            {
                writeInformation.Writer.AppendText(">");
            }
        }
        else
        {
            if (writeInformation.Depth > 0)
            {
                switch (GroupKindValue)
                {
                    case 'B':
                        break;
                    case 'A':
                        writeInformation.Writer.AppendText("</xsd:all>");
                        break;
                    case 'C':
                        writeInformation.Writer.AppendText("</xsd:choice>");
                        break;
                    case 'S':
                        writeInformation.Writer.AppendText("</xsd:sequence>");
                        break;
                }
            }
            // The xsd:group start tag of a defining group always ended with '>' whatever the
            // depth, so its end tag is written at any depth.
            if (needClosingTag && !this.IsReferenced)
                writeInformation.Writer.AppendText("</xsd:group>");
        }

    }

    #endregion //Internal Methods

    #region Properties

    internal char GroupKind
    {
        get { return GroupKindValue; }
        set { GroupKindValue = value; }
    }

    #endregion //Properties
}
