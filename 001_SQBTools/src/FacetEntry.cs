internal sealed partial class FacetEntry
{
	private readonly int componentId;
	private readonly int facetId;
	private readonly string kind;
	private readonly string value;

	/// <summary>
	/// Missing columns fall back to -1 for ids and null for text. The value is XML-escaped once,
	/// here, when the row is read.
	/// </summary>
	internal FacetEntry(AbstractDataReader reader)
	{
		// XML Component Id
		componentId = AbstractDataReader.GetInt32(reader, "xml_component_id", 
			true, -1);
		
		// Facet Id
		facetId = AbstractDataReader.GetInt32(reader, "facet_id", 
			true, -1);

		// Facet kind.
		kind = AbstractDataReader.GetString2(reader, "kind", 
			true, null);

		// Facet value
		value = XmlEscaper.EscapeXmlText(AbstractDataReader.GetString2(reader, "value", 
			true, null));
	}

	/// <summary>
	///   Gets the component id.
	/// </summary>
	internal int ComplexTypeId
	{
		get { return componentId; }
	}

	/// <summary>
	///   Gets the facet id.
	/// </summary>
	internal int FacetId
	{
		get { return facetId; }
	}

	/// <summary>
	///   Gets the kind of the facet.
	/// </summary>
	internal FacetKind Kind 
	{
		// Maps the two-letter catalog code to a facet kind. An unknown or null code gives ENONE.
		get 
		{
			switch (kind)
			{
				case "EU" :
					return FacetKind.ENUMERATION;

				case "DF" :
					return FacetKind.DEFAULT;

				case "DT" :
					return FacetKind.ETOTAL_DIGITS;

				case "IN" :
					return FacetKind.MININCLUSIVE;

				case "IX" :
					return FacetKind.MAXINCLUSIVE;

				case "LG" :
					return FacetKind.LENGTH;

				case "LX" :
					return FacetKind.MAXLENGTH;

				case "PT" :
					return FacetKind.PATTERN;

				case "WS" :
					return FacetKind.WHITESPACE;

				case "LN" :
					return FacetKind.MINLENGTH;

				case "EN" :
					return FacetKind.MINEXCLUSIVE;

				case "EX" :
					return FacetKind.MAXEXCLUSIVE;

				default:
					return FacetKind.ENONE;
			}
		}
	}
		
	/// <summary>
	/// Writes the facet as an empty xsd element carrying its value, for example
	/// &lt;xsd:maxLength value="10" /&gt;; a facet of unknown kind writes nothing.
	/// </summary>
	internal void WriteFacet(WriteContext appendTo)
	{
		string element;
		switch (Kind)
		{
			case FacetKind.DEFAULT: element = "fractionDigits"; break;
			case FacetKind.ENUMERATION: element = "enumeration"; break;
			case FacetKind.ETOTAL_DIGITS: element = "totalDigits"; break;
			case FacetKind.LENGTH: element = "length"; break;
			case FacetKind.MINLENGTH: element = "minLength"; break;
			case FacetKind.MAXLENGTH: element = "maxLength"; break;
			case FacetKind.PATTERN: element = "pattern"; break;
			case FacetKind.WHITESPACE: element = "whiteSpace"; break;
			case FacetKind.MININCLUSIVE: element = "minInclusive"; break;
			case FacetKind.MAXINCLUSIVE: element = "maxInclusive"; break;
			case FacetKind.MINEXCLUSIVE: element = "minExclusive"; break;
			case FacetKind.MAXEXCLUSIVE: element = "maxExclusive"; break;
			default: return;
		}
		appendTo.Writer.AppendText("<xsd:" + element + " value=\"" + value + "\" />");
	}

	/// <summary>
	///   Gets the value.
	/// </summary>
	internal string Value
	{
		get { return value; }
	}
}
