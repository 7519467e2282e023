/// <summary>
/// Writes an xsd:attribute tag for an attribute component, adding its type, occurrence attributes,
/// form and default or fixed value. Reading a user attribute (id above 65535) also updates the
/// shared namespace context. A scoped one sets AttributeDefaultQualified from status bit 2, so the
/// last such attribute read decides it. A named one is registered as locally defined, which
/// QualifiedName later consults. Write writes the start tag when opening and, below depth 0, the
/// end tag when closing.
/// </summary>
internal sealed class SchemaAttribute : SchemaComponent
{
    #region Private Fields

    private readonly NamespaceContextBase cache;

    #endregion //Private Fields

    #region Internal Constructors & Destructors

    internal SchemaAttribute(AbstractDataReader reader, NamespaceContextBase cache)
        : base(reader)
    {
        this.cache = cache;
        if (((this.ComponentId > 65535) && (this.ScopeId != 0)))
            this.cache.AttributeDefaultQualified = ((this.StatusBits & 2) == 2);
        if (((this.ComponentId > 65535) && (!string.IsNullOrEmpty(NameValue))))
            this.cache.AddLocalDefined(this.NameValue);
    }

    internal SchemaAttribute(SchemaAttribute sma)
        : base(sma)
    {
        this.cache = sma.cache;
    }

    #endregion //Internal Constructors & Destructors

    #region Internal Methods

    internal override SchemaComponent Clone()
    {
        return new SchemaAttribute(this);
    }

    internal override void Write(WriteContext writeInformation)
    {
        if (!writeInformation.IsClosing)
        {
            // A null TypeInfo yields no target type.
            string targetType = (this.TypeInfo != null) ? this.TypeInfo.GetQualifiedName() : null;
            // Only a non-reference with a type forces full naming, which makes QualifiedName
            // return the bare name for a user attribute and allows the type attribute.
            bool forceWriteOfType = (TypeInfo != null) && (!this.IsReferenced);

            writeInformation.Writer.AppendText("<xsd:attribute " + this.ReferenceAttributeName() + "=\"" + this.QualifiedName(forceWriteOfType, cache) + "\"");

            if (forceWriteOfType && targetType != null)
            {
                writeInformation.Writer.AppendText(" type=\"" + targetType + "\"");
            }

            if ((Scope != null) && (!IsTopLevel))
            {
                Scope.WriteOccurrenceAttributes(writeInformation, 56);
            }
            // form="qualified" is needed only when this local, non-reference attribute is
            // qualified while the context default is unqualified.
            if (QualifiedFlag && (!this.IsReferenced) && (!cache.AttributeDefaultQualified) && (!IsTopLevel))
            {
                writeInformation.Writer.AppendText(" form=\"qualified\"");
            }

            // Status bit 1 marks fixed, for the attribute's own default and for one taken from the
            // scope alike.
            if ((DefaultText != null) && (!this.IsReferenced))
            {
                if ((StatusBits & 1) == 1)
                    writeInformation.Writer.AppendText(" fixed=\"" + DefaultText + "\"");
                else
                    writeInformation.Writer.AppendText(" default=\"" + DefaultText + "\"");
            }
            else
            {
                // Reached when DefaultText is null or this is a reference, so a reference can
                // still carry a default or fixed value taken from the scope.
                if ((Scope != null) && (Scope.GetDefaultValue() != null))
                {
                    if ((StatusBits & 1) == 1)
                    {
                        writeInformation.Writer.AppendText(" fixed=\"" + Scope.GetDefaultValue() + "\"");
                    }
                    else
                    {
                        writeInformation.Writer.AppendText(" default=\"" + Scope.GetDefaultValue() + "\"");
                    }
                }
            }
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
                writeInformation.Writer.AppendText("</xsd:attribute>");
            }
        }
    }

    #endregion //Internal Methods
}
