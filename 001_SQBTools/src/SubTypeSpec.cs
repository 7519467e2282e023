using System;
using System.Xml;

internal sealed class SubTypeSpec : DefinitionBase {
    internal SubTypeSpec( XmlElement subTypeSpec ) : base( subTypeSpec ) { }

    public ArgumentKind Kind {
        get { return ArgDefinition.ParseKind( GetAttributeValue( "type" ) ); }
    }

    public string Ref {
        get { return GetAttributeValue( "ref" ); }
    }

    public string Display {
        get { return GetAttributeValue( "display" ); }
    }

    public ArgValues Values {
        get {
            if ( GetAttributeValue( "values" ).ToLower() == ArgValues.Multiple.ToString().ToLower() ) {
                return ArgValues.Multiple;
            }

            return ArgValues.Single;
        }
    }

    public bool IsMultiple {
        get { return this.Values == ArgValues.Multiple; }
    }

    public char Delimiter {
        get {
            var text = GetAttributeValue( "delimiter" );
            if ( text != null ) {
                return text[0];
            }

            return ',';
        }
    }
}
