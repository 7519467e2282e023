using System;
using System.Linq;
using System.Text;

internal class PlainTextHelpPrinter : HelpPrinter2 {
    protected override void PrintHeader() {
    }
    protected override void PrintProduct() {
        // PadRight pads the newline itself out to Columns characters with '=', so on an 80-column
        // console with a CRLF newline the underline is 78 '=' characters.
        Writer.Write( TextFormatter.Wrap( Spec.ProductTitleLine, ConsoleModeSettings.Columns, 0 ) + Environment.NewLine.PadRight( ConsoleModeSettings.Columns, '=' ) +
                      Environment.NewLine );
    }
    protected override void PrintCopyright() {
        Writer.Write( TextFormatter.Wrap( Spec.Copyright, ConsoleModeSettings.Columns, 0 ) + Environment.NewLine + Environment.NewLine );
        // Skipped only when AdditionalInfo is exactly the empty string.
        if ( Spec.AdditionalInfo != string.Empty ) {
            Writer.Write( TextFormatter.Wrap( Spec.AdditionalInfo, ConsoleModeSettings.Columns, 0 ) + Environment.NewLine + Environment.NewLine );
        }
    }
    protected override void PrintCommand() {
        // Writes the command name and " -" as the line that introduces the indented description.
        Writer.Write( Spec.Command + " -" + Environment.NewLine );
    }
    protected override void PrintDescription() {
        Writer.Write( TextFormatter.Wrap( Spec.Description, ConsoleModeSettings.Columns, 4 ) );
        Writer.Write( Environment.NewLine + Environment.NewLine );
    }
    protected override void PrintExitCodesHeading() {
        Writer.Write( "Exit Codes" + Environment.NewLine + "==========" + Environment.NewLine );
    }
    protected override void PrintExitCode( ExitCodeSpec code ) {
        // The code is right-aligned in 5 columns, so 1 prints as "    1 - ". Trim drops the wrap
        // indent before the first line and any trailing whitespace, so the text follows the dash
        // directly.
        Writer.Write( code.Value.ToString().PadLeft( 5, ' ' ) + " - " + TextFormatter.Wrap( code.HelpText, ConsoleModeSettings.Columns, 8 ).Trim() +
                      Environment.NewLine );
    }
    protected override void PrintExitCodesFooter() {
        Writer.Write( Environment.NewLine );
    }
    protected override void PrintOptionsHeading() {
        Writer.Write( "Options" + Environment.NewLine + "=======" + Environment.NewLine );
    }
    protected override void PrintArgumentBasicInformation( ArgDefinition arg ) {
        // Builds a usage line such as "/name:<value>". For a compound argument each sub-type's
        // display name is bracketed and joined by ValueSeparator, so sub-types "a" and "b" with
        // "," give "/name:<a>,<b>".
        var text = new StringBuilder( "/" );
        text.Append( arg.Name );
        if ( arg.Values != ArgValues.None ) {
            text.Append( ":" );
            if ( arg.Type == ArgumentKind.Compound ) {
                var allowedValues = arg.CompoundSpecification;
                for ( int i = 0, count = allowedValues.SubTypeCount; i < count; i++ ) {
                    text.Append( "<" );
                    text.Append( allowedValues.GetSubType( i ).Display );
                    text.Append( ">" );
                    if ( i < count - 1 ) {
                        text.Append( arg.ValueSeparator );
                    }
                }
            }
            else {
                string valueName = arg.ValueDisplayName;
                // Without a display name, the argument's own name labels the value.
                if ( valueName == null ) {
                    valueName = arg.Name;
                }
                text.Append( "<" );
                text.Append( valueName );
                // With valueName "file" and separator ",", this gives
                // "<file1>,<file2>,...,<fileN>"; the closing ">" below ends both the single and
                // the multi form.
                if ( arg.Values == ArgValues.Multi ) {
                    text.Append( "1>" );
                    text.Append( arg.ValueSeparator );
                    text.Append( "<" );
                    text.Append( valueName );
                    text.Append( "2>" );
                    text.Append( arg.ValueSeparator );
                    text.Append( "..." );
                    text.Append( arg.ValueSeparator );
                    text.Append( "<" );
                    text.Append( valueName );
                    text.Append( "N" );
                }

                text.Append( ">" );
            }
        }

        // Suffixes follow a fixed order: alias, REQUIRED, UNSUPPORTED, then the default value.
        if ( arg.Alias != null ) {
            text.Append( " (Alias: /" + arg.Alias + ")" );
        }

        if ( arg.IsRequired ) {
            text.Append( " REQUIRED" );
        }

        if ( !arg.Supported ) {
            text.Append( " UNSUPPORTED" );
        }

        if ( arg.HasDefault ) {
            text.Append( " [Default: " );
            text.Append( arg.DefaultValueAsDerivedType );
            text.Append( "]" );
        }

        text.Append( Environment.NewLine );
        Writer.Write( text.ToString() );
    }
    protected override void PrintArgumentDescription( ArgDefinition arg ) {
        // Uses the shortDescription child text, plus two spaces and the additionalText child only
        // when CommandLineParser.IsModeTwo, wrapped at indent 4.
        Writer.Write( TextFormatter.Wrap( ((DefinitionBase)arg).GetChildText( "shortDescription" ) + ( CommandLineParser.IsModeTwo ? ( "  " + ((DefinitionBase)arg).GetChildText( "additionalText" ) ) : "" ), ConsoleModeSettings.Columns, 4 ) );
        Writer.Write( Environment.NewLine );
    }
    protected override void PrintDeprecatedHeader() {
        Writer.Write( Environment.NewLine + "Deprecated options" + Environment.NewLine + "==================" +
                      Environment.NewLine );
    }
    protected override void PrintEnumerationValuesHeader( SubTypeSpec subType ) {
        Writer.Write( Environment.NewLine + "    " );
        if ( subType != null ) {
            Writer.Write( "<" );
            Writer.Write( subType.Display );
            Writer.Write( "> " );
        }

        Writer.Write( "Values -" + Environment.NewLine );
    }
    protected override void PrintEnumValueDefinition( EnumValueSpec valDef ) {
        // Enum value names sit at 8 spaces, with their descriptions wrapped at 12 below them.
        Writer.Write( Environment.NewLine + "        " + valDef.GetName() );
        if ( !string.IsNullOrEmpty( valDef.GetAlias() ) ) {
            Writer.Write( " (Alias: " + valDef.GetAlias() + ")" );
        }

        Writer.Write( " -" + Environment.NewLine );
        Writer.Write( TextFormatter.Wrap( valDef.GetDescription(), ConsoleModeSettings.Columns, 12 ) );
    }
    protected override void PrintDeprecatedEnumValHeader() {
        Writer.Write( Environment.NewLine + Environment.NewLine + "    Deprecated values - " +
                      Environment.NewLine );
    }
    protected override void PrintEnumerationFooter() {
        Writer.Write( Environment.NewLine + Environment.NewLine );
    }
    protected override void PrintFooter() {
    }

    public PlainTextHelpPrinter() : base() { }
}
