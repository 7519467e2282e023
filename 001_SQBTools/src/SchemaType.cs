/*
 * Writes a type component as xsd:simpleType or xsd:complexType, with the derivation, list or union
 * body and the facets inside. The kind character decides the shape: 'C' gives a complex type with
 * simple content, 'K' a complex type with complex content, and any other kind a simple type, in
 * which 'L' adds a list and 'U' a union. Write is called to open and then to close. The opening
 * call writes the type tag, then the restriction or extension tag, then the list or union tag; the
 * closing call writes the end tags in reverse, with facets just before the derivation end tag.
 * List and union members are collected through AddChildIfAbsent, and a named user type is
 * registered with the namespace context when read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

internal sealed class SchemaType : SchemaComponent
{
    #region Private Fields

    private char type;
    private char _derivationType;
    private FacetCollection content;
    private readonly NamespaceContextBase cache;
    /// <summary>
    /// Member types of a list or union, kept unique by component id through AddChildIfAbsent.
    /// </summary>
    private readonly List<SchemaType> list_typeOf;

    #endregion //Private Fields

    #region Internal Constructors & Destructors

    /// <summary>
    /// Unlike elements and attributes, reading a type changes no qualified-default flag in the
    /// context; only a named user type (id above 65535) is registered as locally defined.
    /// </summary>
    internal SchemaType(AbstractDataReader reader, NamespaceContextBase cache)
        : base(reader)
    {
        type = AbstractDataReader.GetChar(reader, "kind", true, '\0');
        _derivationType = AbstractDataReader.GetChar(reader, "derivation", true, '\0');
        this.cache = cache;

        if ((this.ComponentId > 65535) && (!string.IsNullOrEmpty(NameValue)))
            this.cache.AddLocalDefined(this.NameValue);
        list_typeOf = new List<SchemaType>();
    }

    /// <summary>
    /// Both flags depend only on Kind: 'C' makes both true, 'K' only this one, and every other kind
    /// neither.
    /// </summary>
    internal bool AttributeFormQualified
    {
        get
        {
            return Kind == 'C' || Kind == 'K';
        }
    }

    internal bool ElementFormQualified
    {
        get
        {
            return Kind == 'C';
        }
    }

    internal SchemaType(SchemaType sct)
        : base(sct)
    {
        type = sct.type;
        _derivationType = sct._derivationType;
        content = sct.content;
        this.cache = sct.cache;

        // The member list is copied into a new list, so adding members to the clone leaves the
        // source's list unchanged, though both lists refer to the same member objects.
        list_typeOf = new List<SchemaType>(sct.list_typeOf.Count);
        foreach (SchemaType element in sct.list_typeOf)
        {
            list_typeOf.Add(element);
        }
    }

    #endregion //Internal Constructors & Destructors

    #region Internal Properties

    /// <summary>
    /// The method this type is derived in a base type
    /// </summary>
    internal char Derivation
    {
        get
        {
            return _derivationType;
        }
        set
        {
            _derivationType = value;
        }
    }

    /// <summary>
    /// The kind of this type
    /// </summary>
    internal char Kind
    {
        get
        {
            return type;
        }
        set
        {
            type = value;
        }
    }

    /// <summary>
    /// The facets written by AddFacets; null means none, and then the derivation tag may
    /// self-close.
    /// </summary>
    internal FacetCollection Particle
    {
        get
        {
            return content;
        }
        set
        {
            content = value;
        }
    }

    /// <summary>
    /// The member types of this type
    /// </summary>
    internal List<SchemaType> typeOfs
    {
        get
        {
            return list_typeOf;
        }
    }

    #endregion //Internal Properties

    #region Internal Methods

    /// <summary>
    /// Compares by ComponentId rather than by reference, so two objects for the same component are
    /// stored once, in the order first added.
    /// </summary>
    internal void AddChildIfAbsent(SchemaType component)
    {
        foreach (SchemaType t in this.typeOfs)
        {
            if (t.ComponentId == component.ComponentId)
                return;
        }
        this.typeOfs.Add(component);
    }

    internal override SchemaComponent Clone()
    {
        return new SchemaType(this);
    }

    private void AddFacets(WriteContext writeInformation)
    {
        if (content != null)
        {
            content.WriteFacets(writeInformation);
        }
    }

    /// <summary>
    /// hasContent decides whether the restriction or extension start tag stays open, and having
    /// facets forces it to true so that facets always land inside an open tag. The closing call
    /// must pass the same value as the opening one, so that an end tag is written exactly when the
    /// start tag was left open.
    /// </summary>
    private void AddDerivation(WriteContext writeInformation, bool hasContent)
    {
        if (content != null)
            hasContent = true;
        if (!writeInformation.IsClosing)
        {
            switch (_derivationType)
            {
                case 'N':
                    break;
                case 'R':
                    {
                        // TypeInfo must be non-null here; an empty base name writes the tag
                        // without a base attribute.
                        string baseName = this.TypeInfo.GetQualifiedName();
                        if (string.IsNullOrEmpty(baseName))
                        {
                            writeInformation.Writer.AppendText("<xsd:restriction");
                        }
                        else
                        {
                            writeInformation.Writer.AppendText("<xsd:restriction base=\"" + baseName + "\"");
                        }
                        if (hasContent)
                        {
                            writeInformation.Writer.AppendText(">");
                        }
                        else
                        {
                            writeInformation.Writer.AppendText(" />");
                        }
                        break;
                    }
                case 'X':
                    {
                        string baseName = this.TypeInfo.GetQualifiedName();
                        if (string.IsNullOrEmpty(baseName))
                        {
                            writeInformation.Writer.AppendText("<xsd:extension");
                        }
                        else
                        {
                            writeInformation.Writer.AppendText("<xsd:extension base=\"" + baseName + "\"");
                        }
                        if (hasContent)
                        {
                            writeInformation.Writer.AppendText(">");
                        }
                        else
                        {
                            writeInformation.Writer.AppendText(" />");
                        }
                        break;
                    }
            }
        }
        else
        {
            // Facets are written before the derivation end tag, which makes them its content; for
            // derivation 'N' they are still written, directly inside the type.
            this.AddFacets(writeInformation);
            switch (_derivationType)
            {
                case 'R':
                    if (hasContent)
                    {
                        writeInformation.Writer.AppendText("</xsd:restriction>");
                    }
                    break;
                case 'X':
                    if (hasContent)
                    {
                        writeInformation.Writer.AppendText("</xsd:extension>");
                    }
                    break;
                case 'N':
                    break;
            }
        }
    }

    /// <summary>
    /// complexCompo is the type's kind. 'C' and 'K' open an xsd:complexType and its simpleContent
    /// or complexContent child in one go; any other kind opens xsd:simpleType. The closing call
    /// writes the matching end tags together, so the pair stays balanced as long as the kind is
    /// unchanged between the two calls.
    /// </summary>
    private void AddSimpleComplex(WriteContext writeInformation, char complexCompo)
    {
        bool content = (complexCompo == 'K') || (complexCompo == 'C');
        if (!writeInformation.IsClosing)
        {

            if (content)
            {
                if (string.IsNullOrEmpty(this.NameValue))
                {
                    writeInformation.Writer.AppendText("<xsd:complexType");
                }
                else
                {
                    writeInformation.Writer.AppendText("<xsd:complexType name=\"" + this.NameValue + "\"");
                }

                // Status bit 2 writes mixed on both the complexType and its content child.
                if (this.HasSecondaryStatus)
                {
                    writeInformation.Writer.AppendText(" mixed=\"true\"");
                }
                if ((StatusBits & 1) == 1)
                {
                    writeInformation.Writer.AppendText(" abstract=\"true\"");
                }
                // For complex types, bits 4 and 8 are the block values and bits 16 and 32 the
                // final values; when both of a pair are set #all is written, otherwise only the
                // one that is set.
                if ((StatusBits & 12) > 0)
                {
                    if ((StatusBits & 12) == 12)
                    {
                        writeInformation.Writer.AppendText(" block=\"#all\"");
                    }
                    else if ((StatusBits & 4) == 4)
                    {
                        writeInformation.Writer.AppendText(" block=\"extension\"");
                    }
                    else if ((StatusBits & 8) == 8)
                    {
                        writeInformation.Writer.AppendText(" block=\"restriction\"");
                    }
                }
                if ((StatusBits & 48) > 0)
                {
                    if ((StatusBits & 48) == 48)
                    {
                        writeInformation.Writer.AppendText(" final=\"#all\"");
                    }
                    else if ((StatusBits & 16) == 16)
                    {
                        writeInformation.Writer.AppendText(" final=\"extension\"");
                    }
                    else if ((StatusBits & 32) == 32)
                    {
                        writeInformation.Writer.AppendText(" final=\"restriction\"");
                    }
                }
                if (complexCompo == 'C')
                {
                    writeInformation.Writer.AppendText("><xsd:simpleContent");
                }
                else
                {
                    writeInformation.Writer.AppendText("><xsd:complexContent");

                }
                if (this.HasSecondaryStatus)
                {
                    writeInformation.Writer.AppendText(" mixed=\"true\"");
                }

                //closing opening tag
                writeInformation.Writer.AppendText(">");
            }
            else
            {
                if (string.IsNullOrEmpty(NameValue))
                {
                    writeInformation.Writer.AppendText("<xsd:simpleType");
                }
                else
                {
                    writeInformation.Writer.AppendText("<xsd:simpleType name=\"" + this.NameValue + "\"");
                }

                // For simple types, bits 32, 64 and 128 are restriction, list and union instead.
                // Any subset is listed with spaces, so status 160 writes final="restriction union"
                // and 224 writes #all.
                if ((StatusBits & 224) > 0)
                {
                    if ((StatusBits & 224) == 224)
                    {
                        writeInformation.Writer.AppendText(" final=\"#all\"");
                    }
                    else
                    {
                        writeInformation.Writer.AppendText(" final=\"");
                        bool somethingJustWritten = false;
                        if ((StatusBits & 32) == 32)
                        {
                            writeInformation.Writer.AppendText("restriction");
                            somethingJustWritten = true;
                        }
                        if ((StatusBits & 64) == 64)
                        {
                            if (somethingJustWritten)
                                writeInformation.Writer.AppendText(" ");
                            writeInformation.Writer.AppendText("list");
                            somethingJustWritten = true;
                        }
                        if ((StatusBits & 128) == 128)
                        {
                            if (somethingJustWritten)
                                writeInformation.Writer.AppendText(" ");
                            writeInformation.Writer.AppendText("union");
                        }
                        writeInformation.Writer.AppendText("\"");
                    }

                }
                writeInformation.Writer.AppendText(">");
            }
        }
        else
        {
            if (content)
            {
                if (complexCompo == 'C')
                {
                    writeInformation.Writer.AppendText("</xsd:simpleContent></xsd:complexType>");
                }
                else
                {
                    writeInformation.Writer.AppendText("</xsd:complexContent></xsd:complexType>");
                }
            }
            else
            {
                writeInformation.Writer.AppendText("</xsd:simpleType>");
            }
        }

    }

    /// <summary>
    /// A restriction derivation replaces the list or union body, so Write skips the kind-specific
    /// tags in both calls.
    /// </summary>
    private bool requiresComplexSimpleContent()
    {
        return (_derivationType == 'R');
    }

    /// <summary>
    /// Joins the qualified names of named member types with single spaces, skipping unnamed
    /// members: members named a, (none) and b give "a b". If there are no named members the result
    /// is an empty string, which drops the itemType or memberTypes attribute.
    /// </summary>
    private string getUnionMemberTypesValue()
    {
        StringBuilder sb = new StringBuilder(100);
        if (this.typeOfs.Count > 0)
        {
            foreach (SchemaType t in this.typeOfs)
            {
                if (!string.IsNullOrEmpty(t.Name))
                {
                    sb.Append(t.QualifiedName(false, cache));
                    sb.Append(" ");
                }
            }
            if (sb.Length == 0)
                return "";
            // Drops the trailing space left after the last name.
            sb.Remove(sb.Length - 1, 1);
        }

        return sb.ToString();
    }

    internal override void Write(WriteContext writeInformation)
    {
        // A referenced type writes nothing in either call.
        if (this.IsReferenced)
            return;
        bool haveToExtendContent = this.requiresComplexSimpleContent();
        // Depth above 0 leaves tags open for children, and this same flag goes to AddDerivation in
        // both calls so its start and end tags agree.
        bool needClosingTag = writeInformation.Depth > 0;
        if (!writeInformation.IsClosing)
        {
            //start tag for this component
            this.AddSimpleComplex(writeInformation, this.type);

            this.AddDerivation(writeInformation, needClosingTag);

            if (!haveToExtendContent)
            {
                switch (type)
                {
                    case 'R':
                    case 'X':
                        break;
                    case 'L':
                        {
                            string memberList = getUnionMemberTypesValue();
                            // An empty member list writes a bare xsd:list; a list of names writes
                            // them as the itemType attribute.
                            if (String.IsNullOrEmpty(memberList))
                            {
                                writeInformation.Writer.AppendText("<xsd:list");
                            }
                            else
                            {
                                writeInformation.Writer.AppendText("<xsd:list itemType=\"" + memberList + "\"");
                            }
                            // At depth 0 the list tag self-closes, and the closing branch checks
                            // the same depth before writing its end tag.
                            if (writeInformation.Depth == 0)
                            {
                                writeInformation.Writer.AppendText(" />");
                            }
                            else
                            {
                                writeInformation.Writer.AppendText(">");
                            }
                            break;
                        }
                    case 'N':
                        writeInformation.Writer.AppendText("START ANYTYPE TYPE");
                        break;
                    case 'Z':
                        writeInformation.Writer.AppendText("START ANYSIMPLETYPE TYPE");
                        break;
                    case 'P':
                        writeInformation.Writer.AppendText("START PRIMITIVE TYPE");
                        break;
                    case 'U':
                        {
                            string memberList = getUnionMemberTypesValue();
                            if (String.IsNullOrEmpty(memberList))
                            {
                                writeInformation.Writer.AppendText("<xsd:union");
                            }
                            else
                            {
                                writeInformation.Writer.AppendText("<xsd:union memberTypes=\"" + memberList + "\"");
                            }
                            if (writeInformation.Depth == 0)
                            {
                                writeInformation.Writer.AppendText(" />");
                            }
                            else
                            {
                                writeInformation.Writer.AppendText(">");
                            }
                            break;
                        }
                }
            }
        }
        else
        {
            if (!haveToExtendContent)
            {
                switch (type)
                {
                    case 'R':
                    case 'X':
                        break;
                    case 'L':
                        if (needClosingTag)
                        {
                            writeInformation.Writer.AppendText("</xsd:list>");
                        }
                        break;
                    case 'N':
                        writeInformation.Writer.AppendText("END ANYTYPE TYPE");
                        break;
                    case 'Z':
                        writeInformation.Writer.AppendText("END ANYSIMPLETYPE TYPE");
                        break;
                    case 'P':
                        writeInformation.Writer.AppendText("END PRIMITIVE TYPE");
                        break;
                    case 'U':
                        if (needClosingTag)
                        {
                            writeInformation.Writer.AppendText("</xsd:union>");
                        }
                        break;
                }
            }

            // Passing needClosingTag again keeps the decision to close the derivation tag the same
            // as in the opening call.
            this.AddDerivation(writeInformation, needClosingTag);

            //do ending tag
            this.AddSimpleComplex(writeInformation, this.type);
        }
    }

    #endregion //Internal Methods
}
