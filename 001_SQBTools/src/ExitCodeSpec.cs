using System;
using System.Xml;

/// <summary>
/// Contains information about a single exit code
/// </summary>
internal class ExitCodeSpec: DefinitionBase, System.IComparable<ExitCodeSpec>
{
    /// <summary>
    /// Initializes a new instance of the ExitCodeSpec class.
    /// </summary>
    /// <param name="element">Element describing the value</param>
    internal ExitCodeSpec(XmlElement element) : base(element)
    {
    }

    /// <summary>
    /// Gets the value
    /// </summary>
    internal int Value
    {
        // The attribute is parsed on every read and throws FormatException if it is not an
        // integer.
        get { return Int32.Parse(this.GetAttributeValue("value")); }
    }

    /// <summary>
    /// Gets the text to show in help output
    /// </summary>
    public string DisplayText
    {
        // For value 3 the line starts "    3 - " (padded to 5), and the help text is wrapped to
        // the console width with an indent of 8.
        get { return Value.ToString().PadLeft(5, ' ') + " - " + TextFormatter.Wrap(HelpText, ConsoleModeSettings.Columns, 8).Trim(); }
    }

    public override string ToString()
    {
        return this.DisplayText;
    }

    public int CompareTo(ExitCodeSpec obj)
    {
        // Negative when this code sorts before obj, zero when equal, positive otherwise.
        return Value - obj.Value;
    }
}
