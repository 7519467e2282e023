using System;
using System.Xml;

/// <summary>
/// Contains information about a single value of an enum spec
/// </summary>
internal sealed class EnumValueSpec: DefinitionBase
{
    /// <summary>
    /// Initializes a new instance of the EnumValueSpec class.
    /// </summary>
    /// <param name="enumValSpec">XmlElement from which to construct</param>
    internal EnumValueSpec(XmlElement enumValSpec): base(enumValSpec)
    {
    }

    /// <summary>
    /// Gets the full name of the value
    /// </summary>
    internal string GetName()
    {
       return this.GetAttributeValue("user");
    }
	
	/// <summary>
    /// Gets a one-letter (or short) alias if defined, or an empty string if not defined
    /// </summary>
    internal string GetAlias()
    {
       return this.GetAttributeValue("alias");
    }
    
    /// <summary>
    /// Gets any aliases that should be supported but are not described in the help
    /// </summary>
    internal string[] GetUndocumentedAliases()
    {
       string rawText = this.GetAttributeValue("undocumentedaliases");
       if(String.IsNullOrEmpty(rawText))
       {
           return new string[0];
       }
       else
       {
           // Both ';' and ',' separate aliases: "a;b,c" gives three, and "a;;b" gives an empty
           // middle entry.
           return rawText.Split(new char[]{';', ','});
       }
    }

    /// <summary>
    /// Gets the help text
    /// </summary>
    internal string GetDescription()
    {
       return base.HelpText;
    }
	
    /// <summary>
    /// Gets a value indicating if this value is deprecated
    /// </summary>
    internal bool IsDeprecated()
    {
        return base.GetBoolAttribute("deprecated", false);
    }
}
