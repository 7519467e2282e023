using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using ZalriLio.Shared.Utils.CommandLine;

/// <summary>
/// Contains information about an enum spec
/// </summary>
internal sealed class EnumerationSpec: DefinitionBase
{
    private readonly string fieldTypeName;
    private readonly IDictionary<string, EnumValueSpec> mValues;
    private readonly IList<EnumValueSpec> mEnumVals;

    /// <summary>
    /// Initializes a new instance of the EnumerationSpec class.
    /// </summary>
    /// <param name="cmdLineSpecName">Name of the command line spec</param>
    /// <param name="enumSpec">Element describing the object</param>
    internal EnumerationSpec(string cmdLineSpecName, XmlElement enumSpec) : base(enumSpec)
    {
        this.fieldTypeName = cmdLineSpecName;

        // Keys ignore case under the invariant culture, so "Full" and "full" collide.
        this.mValues = new Dictionary<string, EnumValueSpec>(StringComparer.InvariantCultureIgnoreCase);
        this.mEnumVals = new List<EnumValueSpec>();

        // Child nodes that are not elements, and elements not named exactly "value", are skipped.
        foreach (XmlNode enumNode in this.Definition.ChildNodes)
        {
            if ((enumNode is XmlElement))
            {
                XmlElement enumValSpec = (XmlElement)enumNode;
                if (string.Equals("value", enumValSpec.Name))
                {
                    EnumValueSpec enumVal = new EnumValueSpec(enumValSpec);

                    // Names, aliases and undocumented aliases share one key space. Any duplicate
                    // stops the load: it sets the exit code, which only takes effect if none is
                    // set yet, and then throws.
                    if (mValues.ContainsKey(enumVal.GetName()))
                    {
                        ProcessExitCode.SetExitCode(ExitCode.FatalV2ConfigProblem);
                        throw new MetaDefinitionException(
                          string.Format(ArgDefinitionStrings.ERR_DUPLICATIONENUMVALUEALIAS,
                              enumVal.GetName(), this.GetName()));
                    }
                    else
                    {
                        mValues[enumVal.GetName()] = enumVal;
                    }
                    // A null or empty alias is not registered.
                    if (!String.IsNullOrEmpty(enumVal.GetAlias()))
                    {
                        if (mValues.ContainsKey(enumVal.GetAlias()))
                        {
                            ProcessExitCode.SetExitCode(ExitCode.FatalV2ConfigProblem);
                            throw new MetaDefinitionException(
                                string.Format(ArgDefinitionStrings.ERR_DUPLICATIONENUMVALUEALIAS,
                                    enumVal.GetAlias(), this.GetName()));
                        }

                        mValues[enumVal.GetAlias()] = enumVal;
                    }
                    // An empty entry from a list such as "a;;b" is registered as an empty key.
                    foreach(string extraUndocumentedValue in enumVal.GetUndocumentedAliases())
                    {
                        if (mValues.ContainsKey(extraUndocumentedValue))
                        {
                            ProcessExitCode.SetExitCode(ExitCode.FatalV2ConfigProblem);
                            throw new MetaDefinitionException(
                                string.Format(ArgDefinitionStrings.ERR_DUPLICATIONENUMVALUEALIAS,
                                    extraUndocumentedValue, this.GetName()));
                        }

                        mValues[extraUndocumentedValue] = enumVal;
                    }

                    // Holds each value once, in document order, however many aliases point to it.
                    mEnumVals.Add(enumVal);
                }
            }
        }
    }

    /// <summary>
    /// Gets the name of the enumeration
    /// </summary>
    internal string GetName()
    {
        return this.GetAttributeValue("name");
    }

    /// <summary>
    /// Gets the name of the command line spec
    /// </summary>
    internal string GetCommandLineName()
    {
        return this.fieldTypeName;
    }

    /// <summary>
    /// Gets a value indicating if this enum spec overrides the enum spec
    /// with the given name in a parent config file
    /// </summary>
    internal bool IsOverride()
    {
        return this.GetBoolAttribute("override", false);
    }

    /// <summary>
    /// Returns true if the value name exists in the enumeration
    /// </summary>
    /// <param name="valueName"></param>
    public bool HasValue(string valueName)
    {
        return this.mValues.ContainsKey(valueName);
    }

    /// <summary>
    /// Returns the definition of the give name or alias
    /// </summary>
    /// <param name="valueName"></param>
    public EnumValueSpec this[string valueName]
    {
        // An unknown name throws KeyNotFoundException, so call HasValue first.
        get { return this.mValues[valueName]; }
    }

    /// <summary>
    /// Gets a list of all values
    /// </summary>
    public IList<EnumValueSpec> GetValues()
    {
        // The caller gets the internal list itself, so changes made to it show up in this spec.
        return this.mEnumVals;
    }
}
