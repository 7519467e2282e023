/*
 * Writes an xsd:any ('W') or xsd:anyAttribute ('V') tag for a wildcard component, with its
 * namespace list, processContents and occurrence attributes. When status bit 1 is set, the
 * constructor records the collection's namespace use in the shared context and Write replaces any
 * namespace list with ##other. AttributeFormQualified and ElementFormQualified return the raw
 * wildcard kind and processContents characters.
 */
using System.Data;

internal sealed class Wildcard : SchemaComponent
{
    #region Private Fields

    private readonly char wildcardType;
    private readonly char processContents;
    private readonly NamespaceContextBase cache;

    #endregion //Private Fields

    #region Internal Constructors & Destructors

    internal Wildcard(AbstractDataReader reader, NamespaceContextBase cache)
        : base(reader)
    {
        this.wildcardType = AbstractDataReader.GetChar(reader, "kind", true, '\0');
        // 'P' is the fallback when the column gives no value, and Write turns 'P' into
        // processContents="skip".
        this.processContents = AbstractDataReader.GetChar(reader, "enum", true, 'P');
        this.cache = cache;
        if ((this.StatusBits & 1) == 1)
        {
            // The last argument is true only for an attribute wildcard.
            this.cache.AddUsedNamespace(this.CollectionKey, 1, wildcardType == 'V');
        }


    }

    /// <summary>
    /// Copies the kind, processContents and context without calling the context again, so a clone
    /// does not repeat the namespace registration.
    /// </summary>
    internal Wildcard(Wildcard scn)
        : base(scn)
    {
        this.wildcardType = scn.wildcardType;
        this.processContents = scn.processContents;
        this.cache = scn.cache;
    }

    #endregion //Internal Constructors & Destructors

    #region Internal Properties

    /// <summary>
    /// The type of wild card this represents
    /// </summary>
    internal char AttributeFormQualified
    {
        get
        {
            return wildcardType;
        }
    }

    /// <summary>
    /// The way in which to process this element
    /// </summary>
    internal char ElementFormQualified
    {
        get
        {
            return processContents;
        }
    }

    #endregion //Internal Properties

    #region Internal Methods

    internal override SchemaComponent Clone()
    {
        return new Wildcard(this);
    }

    internal override void Write(WriteContext writeInformation)
    {
        if (!writeInformation.IsClosing)
        {
            int addition = 0;
            switch (wildcardType)
            {
                case 'V':
                    writeInformation.Writer.AppendText("<xsd:anyAttribute");
                    addition = 0;
                    break;
                case 'W':
                    writeInformation.Writer.AppendText("<xsd:any");
                    addition = 3 + 4;
                    break;
            }
            // A null list writes no namespace attribute; a non-null one is escaped because it goes
            // inside double quotes.
            string ns = cache.GetDependencyNames(this.ComponentId);
            if (ns != null)
            {
                if ((StatusBits & 1) == 1)
                {
                    ns = "##other";
                }
                writeInformation.Writer.AppendText(" namespace=\"" + XmlEscaper.EscapeXmlText(ns) + "\"");
            }
            // This property returns the processContents character, not a form flag.
            if (this.ElementFormQualified == 'P')
            {
                writeInformation.Writer.AppendText(" processContents=\"skip\"");
            }

            if (Scope != null)
            {
                Scope.WriteOccurrenceAttributes(writeInformation, addition);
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
            // At depth 0 the start tag self-closed, so no end tag is written.
            if (writeInformation.Depth > 0)
            {
                switch (wildcardType)
                {
                    case 'V':
                        writeInformation.Writer.AppendText("</xsd:anyAttribute>");
                        break;
                    case 'W':
                        writeInformation.Writer.AppendText("</xsd:any>");
                        break;
                }
            }

        }
    }

    #endregion //Internal Methods
}
