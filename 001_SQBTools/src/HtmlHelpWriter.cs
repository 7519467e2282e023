/*
 * Writes command line help as an HTML 4.01 page through an HtmlTextWriter wrapped around the
 * caller's writer. PrintHelp creates that wrapper, writes the product title line, then passes the
 * same wrapper to the base PrintHelp, and the overridden Print hooks write each section as
 * headings, paragraphs, horizontal rules and tables. The private Begin and End helpers open and
 * close tags carrying the default CSS class. Several hooks pair across calls: PrintHeader opens
 * HTML and BODY, which PrintFooter closes, and the exit code and enumeration headings open tables
 * that their footer hooks close.
 */
using System;
using System.Web.UI;


/// <summary>
/// Formats output in HTML for the help for the command line.
/// </summary>
internal class HtmlHelpWriter: HelpPrinter2
{
    private string copyrightWithoutSymbols;
    /// <summary>
    /// Set by PrintHelp. Every hook and tag helper writes through it, so none of them may run
    /// before PrintHelp; Dispose releases it.
    /// </summary>
    private HtmlTextWriter mWriter;     // Only valid while printing

    /// <summary>
    /// Left empty so any virtual call to this hook writes nothing; PrintHelp instead calls the base
    /// version directly with the HTML wrapper.
    /// </summary>
    public override void PrintProductTitleLine(CommandLineSpec spec, System.IO.TextWriter writer)
    {
        // Not interested right now, we don't need the product title line in HTML     
    }

    /// <summary>
    /// Prints help in HTML format.
    /// </summary>
    /// <param name="spec">Specification.</param>
    /// <param name="writer">Writer to output to.</param>
    public override void PrintHelp(CommandLineSpec spec, System.IO.TextWriter writer)
    {
        // Each call wraps the caller's writer anew, replacing any wrapper from an earlier call.
        mWriter = new HtmlTextWriter(writer);

        // Calling base explicitly bypasses the empty override above, so the title line goes out
        // through the HTML wrapper ahead of the rest of the help.
        base.PrintProductTitleLine(spec, mWriter);

        base.PrintHelp(spec, mWriter);
    }

    private string copyright
    {
        get {
            if (this.copyrightWithoutSymbols == null)
            {
                this.copyrightWithoutSymbols = base.Spec.Copyright;
                this.copyrightWithoutSymbols = this.copyrightWithoutSymbols.Replace("¸", "&copy;");
                this.copyrightWithoutSymbols = this.copyrightWithoutSymbols.Replace("©", "&copy;");
                this.copyrightWithoutSymbols = this.copyrightWithoutSymbols.Replace("®", "&reg;");
            }
            return this.copyrightWithoutSymbols;
        }
    }

    /// <summary>
    /// Opens HTML, HEAD and BODY and titles the page with the product title line plus ' Help'. HEAD
    /// is closed here, but BODY and HTML stay open until PrintFooter.
    /// </summary>
    protected override void PrintHeader()
    {
        mWriter.Write("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/strict.dtd\">");

        mWriter.WriteFullBeginTag("HTML");
        mWriter.WriteFullBeginTag("HEAD");

        mWriter.WriteFullBeginTag("TITLE");
        mWriter.Write(base.Spec.ProductTitleLine + " Help");
        mWriter.WriteEndTag("TITLE");

        mWriter.WriteEndTag("HEAD");
        mWriter.WriteFullBeginTag("BODY");
    }

    private void WriteClass(string cssClass)
    {
        // WriteAttribute appends a NAME="value" pair to a start tag, so this is only valid after
        // WriteBeginTag and before the '>' that the Begin helpers write.
        mWriter.WriteAttribute("CLASS", cssClass);
    }
    private void WriteDefaultClass()
    {
        this.WriteClass("ToolCmdLine");
    }
    /// <summary>
    /// WriteBeginTag leaves the start tag open, so each Begin helper adds the CLASS attribute and
    /// then closes the start tag with '&gt;'.
    /// </summary>
    private void BeginParagraph()
    {
        mWriter.WriteBeginTag("P");
        this.WriteDefaultClass();
        mWriter.Write('>');
    }
    private void EndParagraph()
    {
        mWriter.WriteEndTag("P");
        mWriter.WriteLine();
    }
    /// <summary>
    /// The level is appended to H, so 1 gives H1 and 3 gives H3. The matching EndHeading call must
    /// get the same level.
    /// </summary>
    private void BeginHeading(int level)
    {
        mWriter.WriteBeginTag("H" + level);
        this.WriteDefaultClass();
        mWriter.Write('>');
    }
    private void EndHeading(int level)
    {
        mWriter.WriteEndTag("H" + level);
        mWriter.WriteLine();
    }
    private void BeginTable()
    {
        mWriter.WriteBeginTag("TABLE");
        this.WriteDefaultClass();
        mWriter.Write('>');
    }
    private void EndTable()
    {
        mWriter.WriteEndTag("TABLE");
        mWriter.WriteLine();
    }
    private void BeginHeaderCell(string cssClass)
    {
        mWriter.WriteBeginTag("TH");
        this.WriteClass(cssClass);
        mWriter.Write('>');
    }
    private void EndHeaderCell()
    {
        mWriter.WriteEndTag("TH");
        mWriter.WriteLine();
    }
    private void BeginRow()
    {
        mWriter.WriteBeginTag("TR");
        this.WriteDefaultClass();
        mWriter.Write('>');
    }
    private void EndRow()
    {
        mWriter.WriteEndTag("TR");
        mWriter.WriteLine();
    }
    private void BeginCell(string cssClass)
    {
        mWriter.WriteBeginTag("TD");
        this.WriteClass(cssClass);
        mWriter.Write('>');
    }
    /// <summary>
    /// The cell, strong, emphasis and code end tags add no line break, so inline content stays on
    /// one line; the block-level end tags add one.
    /// </summary>
    private void EndCell()
    {
        mWriter.WriteEndTag("TD");
    }
    private void BeginStrong()
    {
        mWriter.WriteBeginTag("STRONG");
        this.WriteDefaultClass();
        mWriter.Write('>');
    }
    private void EndStrong()
    {
        mWriter.WriteEndTag("STRONG");
    }
    private void BeginEmphasis()
    {
        mWriter.WriteBeginTag("EM");
        this.WriteDefaultClass();
        mWriter.Write('>');
    }
    private void EndEmphasis()
    {
        mWriter.WriteEndTag("EM");
    }
    private void BeginCode()
    {
        mWriter.WriteBeginTag("CODE");
        this.WriteDefaultClass();
        mWriter.Write('>');
    }
    private void EndCode()
    {
        mWriter.WriteEndTag("CODE");
    }
    private void WriteRule()
    {
        mWriter.WriteBeginTag("HR");
        this.WriteDefaultClass();
        mWriter.Write('>');
        mWriter.WriteLine();
    }
    private void WriteBreak()
    {
        // WriteFullBeginTag emits a complete BR start tag with no CLASS attribute and no end tag.
        mWriter.WriteFullBeginTag("BR");
        mWriter.WriteLine();

    }
    private string HtmlEncode(string s)
    {
        // The ampersand is replaced first so that the entities added for angle brackets are not
        // encoded again: 'a<b & c' becomes 'a&lt;b &amp; c'. Quotes are left unchanged.
        return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
    }
    protected override void PrintProduct()
    {
        this.BeginHeading(1);
        mWriter.Write(base.Spec.ProductTitleLine);
        this.EndHeading(1);
    }

    protected override void PrintCopyright()
    {
        this.BeginParagraph();
        // The EM element is opened by hand here, but it produces the same start tag as
        // BeginEmphasis.
        mWriter.WriteBeginTag("EM");
        this.WriteDefaultClass();
        mWriter.Write('>');
        mWriter.Write(this.copyright);
        // When AdditionalInfo differs from the empty string, it goes on its own line inside the
        // same emphasised paragraph.
        if (base.Spec.AdditionalInfo != string.Empty)
        {
            this.WriteBreak();
            mWriter.Write(base.Spec.AdditionalInfo);
        }
        mWriter.WriteEndTag("EM");
        this.EndParagraph();
        this.WriteRule();
    }

    protected override void PrintCommand()
    {
        this.BeginHeading(3);
        mWriter.Write("Command: " + base.Spec.Command);
        this.EndHeading(3);
        this.WriteRule();
    }

    protected override void PrintDescription()
    {
        this.BeginParagraph();
        // Encoded so that characters such as < and & in the description show as text.
        mWriter.Write(this.HtmlEncode(base.Spec.Description));
        this.EndParagraph();
        this.WriteRule();
    }

    protected override void PrintExitCodesHeading()
    {
        this.BeginHeading(3);
        mWriter.Write("Exit Codes");
        this.EndHeading(3);
        this.WriteRule();
        // This table stays open while each PrintExitCode call adds a row, until
        // PrintExitCodesFooter closes it.
        this.BeginTable();
    }

    protected override void PrintExitCode(ExitCodeSpec code)
    {
        this.BeginRow();
        this.BeginCell("ToolExitCode");
        // One row per exit code: the numeric value in the first cell and the help text in the
        // second.
        mWriter.Write(code.Value.ToString());
        this.EndCell();
        this.BeginCell("ToolDescription");
        mWriter.Write(code.HelpText);
        this.EndCell();
        this.EndRow();
    }

    protected override void PrintExitCodesFooter()
    {
        this.EndTable();
        this.WriteRule();
    }

    protected override void PrintOptionsHeading()
    {
        this.BeginHeading(3);
        mWriter.Write("Options");
        this.EndHeading(3);
    }

    protected override void PrintArgumentBasicInformation(ArgDefinition arg)
    {
        // Each option starts with a horizontal rule, which separates consecutive options.
        this.WriteRule();
        this.BeginParagraph();
        this.BeginStrong();
        mWriter.Write("/");
        mWriter.Write(arg.Name);

        // Options that take values get a placeholder after a colon. The angle brackets are written
        // as entities because Write does not encode them.
        if (arg.Values != ArgValues.None)
        {
            mWriter.Write(":");
            if (arg.Type == ArgumentKind.Compound)
            {
                CompoundArgumentDefinition values = arg.CompoundSpecification;
                // Compound values show one placeholder per sub-type, joined by the value
                // separator: sub-types server and db with separator ':' display as
                // /name:<server>:<db>.
                for(int i=0, ii = values.SubTypeCount; i<ii; ++i) 
                {
                    mWriter.Write("&lt;");
                    mWriter.Write(values.GetSubType(i).Display);
                    mWriter.Write("&gt;");
                    // The separator goes only between placeholders, never after the last one.
                    if(i < ii - 1)
                    {
                        mWriter.Write(arg.ValueSeparator);
                    }
                }
            }
            else
            {
                string valueName = arg.ValueDisplayName;
                // Without a display name, the option name itself serves as the placeholder.
                if (valueName == null)
                {
                    valueName = arg.Name;
                }
                mWriter.Write("&lt;");
                mWriter.Write(valueName);
                // Multi-value options show a numbered series: value name file with separator ','
                // displays as <file1>,<file2>,...,<fileN>. The closing bracket after N is the one
                // written below for every case.
                if(arg.Values == ArgValues.Multi)
                {
                    mWriter.Write("1&gt;");
                    mWriter.Write(arg.ValueSeparator);
                    mWriter.Write("&lt;");
                    mWriter.Write(valueName);
                    mWriter.Write("2&gt;");
                    mWriter.Write(arg.ValueSeparator);                        
                    mWriter.Write("...");
                    mWriter.Write(arg.ValueSeparator);
                    mWriter.Write("&lt;");
                    mWriter.Write(valueName);
                    mWriter.Write("N");
                }
                mWriter.Write("&gt;");
            }
        }
        this.EndStrong();
        this.WriteBreak();
        // Alias, Required and Default each add a line only when present. Default has no trailing
        // break because EndParagraph follows it.
        if (arg.Alias != null)
        {
            mWriter.Write(" ");
            this.BeginEmphasis();
            mWriter.Write("Alias: ");
            this.EndEmphasis();
            this.BeginCode();
            mWriter.Write("/" + arg.Alias);
            this.EndCode();
            this.WriteBreak();
        }
        if (arg.IsRequired)
        {
            this.BeginEmphasis();
            mWriter.Write("Required");
            this.EndEmphasis();
            this.WriteBreak();
        }
        if (arg.HasDefault)
        {
            this.BeginEmphasis();
            mWriter.Write("Default: ");
            this.EndEmphasis();
            this.BeginCode();
            mWriter.Write(arg.DefaultValueAsDerivedType);
            this.EndCode();
        }
        this.EndParagraph();
    }
    protected override void PrintArgumentDescription(ArgDefinition arg)
    {
        this.BeginParagraph();
        // The short description is always printed. The additional text is printed only when
        // CommandLineParser.IsModeTwo is set and the text is not empty; both are entity-encoded.
        this.Writer.Write(HtmlEncode(arg.GetChildText("shortDescription")));
        this.EndParagraph();

        if (CommandLineParser.IsModeTwo)
        {
            string additionalText = arg.GetChildText("additionalText");
            if (!String.IsNullOrEmpty(additionalText))
            {
                this.BeginParagraph();
                this.Writer.Write(HtmlEncode(additionalText));
                this.EndParagraph();
            }
        }
    }

    protected override void PrintDeprecatedHeader()
    {
        this.WriteRule();
        this.BeginHeading(3);
        mWriter.Write("Deprecated Options");
        this.EndHeading(3);
    }

    protected override void PrintEnumerationValuesHeader(SubTypeSpec subType)
    {
        // Opens the enumeration table with Value, Alias and Description header cells. Rows from
        // PrintEnumValueDefinition and PrintDeprecatedEnumValHeader follow until
        // PrintEnumerationFooter closes the table.
        this.BeginTable();

        this.BeginHeaderCell("ToolEnumValues");
        mWriter.Write("Value");
        this.EndHeaderCell(); // TH

        this.BeginHeaderCell("ToolEnumValues");
        mWriter.Write("Alias");
        this.EndHeaderCell(); // TH

        this.BeginHeaderCell("ToolEnumValues");
        mWriter.Write("Description");
        this.EndHeaderCell(); // TH
    }


    protected override void PrintEnumValueDefinition(EnumValueSpec valDef)
    {
        this.BeginRow(); // TR

        this.BeginCell("ToolEnumValue");
        mWriter.Write(valDef.GetName());
        this.EndCell(); // TD;

        this.BeginCell("ToolEnumAlias");
        // An empty or missing alias shows as '-' so the column is never blank.
        mWriter.Write(String.IsNullOrEmpty(valDef.GetAlias()) ? "-" : valDef.GetAlias());
        this.EndCell(); // TD;

        this.BeginCell("ToolDescription");
        mWriter.Write(HtmlEncode(valDef.HelpText));
        this.EndCell(); // TD;

        this.EndRow(); // TR
    }

    protected override void PrintDeprecatedEnumValHeader()
    {
        // Adds a one-cell header row inside the open enumeration table, which sets the deprecated
        // values apart from the rest.
        this.BeginRow(); // TR
        this.BeginHeaderCell("ToolEnumValues");
        mWriter.Write("Deprecated values");
        this.EndHeaderCell(); // TH
        this.EndRow();
    }

    protected override void PrintEnumerationFooter()
    {
        this.EndTable();
    }

    protected override void PrintFooter()
    {
        this.WriteRule();
        mWriter.WriteBeginTag("DIV");
        mWriter.WriteAttribute("ALIGN", "CENTER");
        mWriter.Write('>');
        this.BeginEmphasis();
        mWriter.Write(this.copyright);
        this.EndEmphasis();
        mWriter.WriteEndTag("DIV");
        mWriter.WriteEndTag("BODY");
        mWriter.WriteEndTag("HTML");
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // mWriter is still null if PrintHelp never ran, and then nothing is disposed here.
            if (mWriter != null)
            {
                mWriter.Dispose();
            }
        }
        base.Dispose(disposing);
    }
}
