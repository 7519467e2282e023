/// <summary>
/// Writes the xsd:attributeGroup tag for one schema component, either as a definition (name=) or as
/// a reference (ref=), according to IsReferenced. Write emits the start tag when IsClosing is false
/// and the end tag when it is true. At depth 0 the start tag self-closes and the closing call
/// writes nothing, so the two calls stay balanced.
/// </summary>
internal sealed class AttributeGroup : SchemaComponent
{
    #region Private Fields

    private readonly NamespaceContextBase cache;

    #endregion Private Fields

    #region Internal Constructors & Destructors

    internal AttributeGroup(AbstractDataReader reader, NamespaceContextBase cache)
        : base(reader)
    {
        this.cache = cache;
    }

    internal AttributeGroup(AttributeGroup smag)
        : base(smag)
    {
        this.cache = smag.cache;
    }

    #endregion //Internal Constructors & Destructors

    #region Internal Methods

    internal override SchemaComponent Clone()
    {
        return new AttributeGroup(this);
    }

    internal override void Write(WriteContext writeInformation)
    {
        if (!writeInformation.IsClosing)
        {
            // A defining group passes full=true, which gives a user component (id above 65535) its
            // bare name; a reference may get a namespace prefix.
            writeInformation.Writer.AppendText("<xsd:attributeGroup " + this.ReferenceAttributeName() + "=\"" + this.QualifiedName(!this.IsReferenced, cache) + "\"");
            if (writeInformation.Depth > 0)
            {
                writeInformation.Writer.AppendText(">");
            }
            else
            {
                writeInformation.Writer.AppendText(" />");
            }
        }
        else
        {
            if (writeInformation.Depth > 0)
            {
                writeInformation.Writer.AppendText("</xsd:attributeGroup>");
            }
        }
    }

    #endregion //Internal Methods
}
