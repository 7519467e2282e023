/*
 * Reads one sub-type definition of a compound argument from its XML element's attributes: kind,
 * ref, display name, single or multiple values, and delimiter.
 */
using System;
using System.Xml;

internal sealed class SubTypeSpec : DefinitionBase {
    internal SubTypeSpec( XmlElement subTypeSpec ) : base( subTypeSpec ) { }

    public ArgumentKind Kind {
        get { return ArgDefinition.GetType( GetAttributeValue( "type" ) ); }
    }

    public string Ref {
        get { return GetAttributeValue( "ref" ); }
    }

    public string Display {
        get { return GetAttributeValue( "display" ); }
    }

    public ArgValues Values {
        get {
            // Only "multi", in any case, gives Multi; any other text gives Single.
            if ( GetAttributeValue( "values" ).ToLower() == ArgValues.Multi.ToString().ToLower() ) {
                return ArgValues.Multi;
            }

            return ArgValues.Single;
        }
    }

    public bool IsMultiple {
        get { return this.Values == ArgValues.Multi; }
    }

    public char Delimiter {
        get {
            var text = GetAttributeValue( "delimiter" );
            // Only the first character of the attribute is used; when GetAttributeValue returns
            // null, the delimiter is a comma.
            if ( text != null ) {
                return text[0];
            }

            return ',';
        }
    }
}
