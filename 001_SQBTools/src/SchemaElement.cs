/*
 * Writes an xsd:element tag for an element component. Its status bits become nillable, abstract,
 * block and final attributes, and its type, substitution group, occurrence, form and default or
 * fixed value are added. Reading a user element (id above 65535) updates the shared namespace
 * context: it sets ElementDefaultQualified from status bit 16 when scoped and registers the
 * element's name when it has one. Most attributes are left out for a reference, which is named
 * with ref.
 */
using System.Data;

/// <summary>
/// The type definition can be set after construction; when it is named it is written as the type
/// attribute, otherwise no type attribute appears.
/// </summary>
internal sealed class SchemaElement : SchemaComponent
{
    #region Private Fields

    private SchemaType _type;
    private readonly NamespaceContextBase cache;
    /// <summary>
    /// Read from the derivation column; 'S' writes a substitutionGroup taken from TypeInfo, and 'N'
    /// writes nothing.
    /// </summary>
    private readonly char _derivationType;

    #endregion //Private Fields

    #region Internal Constructors & Destructors

    internal SchemaElement(AbstractDataReader reader, NamespaceContextBase cache)
        : base(reader)
    {
        _derivationType = AbstractDataReader.GetChar(reader, "derivation", true, '\0');
        _type = null;
        this.cache = cache;

        // Each scoped user element overwrites the context flag, so the last one read sets
        // ElementDefaultQualified.
        if ((this.ComponentId > 65535) && (this.ScopeId != 0))
            this.cache.ElementDefaultQualified = ((this.StatusBits & 16) == 16);
        if ((this.ComponentId > 65535) && (!string.IsNullOrEmpty(NameValue)))
            this.cache.AddLocalDefined(this.NameValue);

    }

    internal SchemaElement(SchemaElement se)
        : base(se)
    {
        _type = se._type;
        _derivationType = se._derivationType;
        this.cache = se.cache;
    }

    #endregion //Internal Constructors & Destructors

    #region Internal Properties

    internal SchemaType TypeDefinition
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
        }
    }

    #endregion //Internal Properties

    #region Internal Methods

    internal override SchemaComponent Clone()
    {
        return new SchemaElement(this);
    }

    internal override void Write(WriteContext writeInformation)
    {
        if (!writeInformation.IsClosing)
        {
            // Forcing full naming gives a user element its bare name; an anonymous type (empty
            // name) or a reference gets no type attribute.
            bool forceWriteOfType = (_type != null) && (!string.IsNullOrEmpty(_type.Name)) && (!this.IsReferenced);

            writeInformation.Writer.AppendText("<xsd:element " + this.ReferenceAttributeName() + "=\"" + this.QualifiedName(forceWriteOfType, cache) + "\"");

            if (forceWriteOfType)
            {
                writeInformation.Writer.AppendText(" type=\"" + _type.QualifiedName(false, cache) + "\"");
            }

            if ((Scope != null) && (!IsTopLevel))
            {
                Scope.WriteOccurrenceAttributes(writeInformation, 7);
            }
            if (QualifiedFlag && (!this.IsReferenced) && (!cache.ElementDefaultQualified) && (!IsTopLevel))
            {
                writeInformation.Writer.AppendText(" form=\"qualified\"");
            }

            if (((StatusBits & 8) == 8) && (!this.IsReferenced))
            {
                writeInformation.Writer.AppendText(" nillable=\"true\"");
            }

            // Mask 18 requires both bit 2 and bit 16 to be set before abstract is written.
            if (((StatusBits & 18) == 18) && (!this.IsReferenced))
            {
                writeInformation.Writer.AppendText(" abstract=\"true\"");
            }

            switch (_derivationType)
            {
                case 'N':
                    break;
                case 'S':
                    // TypeInfo must be non-null for derivation 'S', since its qualified name
                    // becomes the substitution group head.
                    writeInformation.Writer.AppendText(" substitutionGroup=\"" + (this.TypeInfo.GetQualifiedName()) + "\"");
                    break;
            }

            // Bits 32, 64 and 128 map to extension, restriction and substitution. All three give
            // #all, and any subset is listed with spaces, so status 96 writes block="extension
            // restriction".
            if ((StatusBits & 224) > 0 && (!this.IsReferenced))
            {
                // All 3 are true
                if ((StatusBits & 224) == 224)
                {
                    writeInformation.Writer.AppendText(" block=\"#all\"");
                }
                else
                {
                    writeInformation.Writer.AppendText(" block=\"");
                    bool justWritten = false;
                    if ((StatusBits & 32) == 32)
                    {
                        writeInformation.Writer.AppendText("extension");
                        justWritten = true;
                    }
                    if ((StatusBits & 64) == 64)
                    {
                        if (justWritten)
                            writeInformation.Writer.AppendText(" ");
                        writeInformation.Writer.AppendText("restriction");
                        justWritten = true;
                    }
                    if ((StatusBits & 128) == 128)
                    {
                        if (justWritten)
                            writeInformation.Writer.AppendText(" ");
                        writeInformation.Writer.AppendText("substitution");
                    }

                    writeInformation.Writer.AppendText("\"");
                }
            }

            if ((DefaultText != null) && (!this.IsReferenced))
            {
                if ((this.StatusBits & 1) == 1)
                {
                    writeInformation.Writer.AppendText(" fixed=\"" + DefaultText + "\"");
                }
                else
                {
                    writeInformation.Writer.AppendText(" default=\"" + DefaultText + "\"");
                }
            }
            else
            {
                // Reached when DefaultText is null or this is a reference, so a reference may
                // still take a default or fixed value from the scope.
                if ((Scope != null) && (Scope.GetDefaultValue() != null))
                {
                    if ((this.StatusBits & 1) == 1)
                    {
                        writeInformation.Writer.AppendText(" fixed=\"" + Scope.GetDefaultValue() + "\"");
                    }
                    else
                    {
                        writeInformation.Writer.AppendText(" default=\"" + Scope.GetDefaultValue() + "\"");
                    }
                }
            }

            //deal with final 
            if (((StatusBits & 768) > 0) && (!this.IsReferenced))
            {
                // Both bits 256 and 512 give #all; otherwise exactly one of them is set and is
                // written alone.
                if ((StatusBits & 768) == 768)
                {
                    writeInformation.Writer.AppendText(" final=\"#all\"");
                }
                else if ((StatusBits & 256) == 256)
                {
                    writeInformation.Writer.AppendText(" final=\"extension\"");
                }
                else if ((StatusBits & 512) == 512)
                {
                    writeInformation.Writer.AppendText(" final=\"restriction\"");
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
            // At depth 0 the start tag self-closed, so no end tag follows.
            if (writeInformation.Depth != 0)
            {
                writeInformation.Writer.AppendText("</xsd:element>");
            }
        }
    }

    #endregion //Internal Methods
}
