/*
 * Builds a validated, in-memory command-line specification from XML definition streams and prints
 * help from it. The constructor can read an embedded schema, then loads the embedded common spec
 * first and the caller's main spec second. Arguments are merged by name, alias and undocumented
 * alias into one case-insensitive map, where a later file may replace an earlier definition only
 * when the new one is marked as an override. Enums and exit codes build up in their own
 * collections, and a second list keeps arguments in read order for help. After both loads,
 * Finalise cross-checks enum references, compound sub-types, dependencies and exclusions, then
 * runs per-argument checks, throwing MetaDefinitionException on the first failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using ZalriLio.Shared.Utils.CommandLine;

#region Internal Classes

#region CommandLineSpec

/// <summary>
/// Holds the command definition supplied in the ctor as a typed graph.
/// </summary>
[DefaultMember("Item")]
internal sealed class CommandLineSpec : DefinitionBase
{
    #region Fields

    #region Backing Fields

    /// <summary>
    /// Filled from each loaded file's requireOneOf attribute. It stays null when no file has that
    /// attribute, so GetRequireOneOfArgs can return null.
    /// </summary>
    private IList<string> _requireOneOfArgs;
    /// <summary>
    /// Keyed by name, alias and each undocumented alias, ignoring case, and every key of one
    /// argument points at the same ArgDefinition. Loops over Values can therefore visit a
    /// definition more than once.
    /// </summary>
    private IDictionary<string, ArgDefinition> _argumentDefinitions;
    /// <summary>
    /// One entry per argument name, in the order definitions were last read, across both the common
    /// and main files.
    /// </summary>
    private IList<ArgDefinition> _argDefsInOrderWithCommon;
    /// <summary>
    /// Fallback help values taken from the entry assembly. They are filled after the common spec is
    /// read and before the main one.
    /// </summary>
    private IDictionary<string, string> _defaultAttributes;
    /// <summary>
    /// Keyed by enum name with the default case-sensitive comparer, unlike the argument map.
    /// </summary>
    private IDictionary<string, EnumerationSpec> _enumDefinitions;

    /// <summary>
    /// Exit codes from all loaded files, sorted again after each file.
    /// </summary>
    private List<ExitCodeSpec> _exitCodes = new List<ExitCodeSpec>();

    #endregion Backing Fields

    #endregion Fields

    #region Private Methods

    #region HelpGeneration

    private void PopulateDefaultAttributes()
    {
        _defaultAttributes = new Dictionary<string, string>();
        Assembly assembly = Assembly.GetEntryAssembly();

        if (assembly != null)
        {
            AssemblyName an = assembly.GetName();
            Version v     = null;

            if (an != null)
            {
                v = an.Version;

                _defaultAttributes.Add("command", an.Name + ".exe");

                if (v != null)
                {
                    _defaultAttributes.Add("version", v.ToString());
                }
            }

            object[] atts = assembly.GetCustomAttributes(true);

            foreach (System.Attribute a in atts)
            {
                AssemblyCopyrightAttribute copAtt = a as AssemblyCopyrightAttribute;
                AssemblyDescriptionAttribute descAttr = a as AssemblyDescriptionAttribute;
                AssemblyTitleAttribute    titlAttr  = a as AssemblyTitleAttribute;

                if (copAtt != null)
                {
                    _defaultAttributes.Add("copyright", String.Format("Copyright {0}", copAtt.Copyright));
                }
                if (descAttr != null)
                {
                    _defaultAttributes.Add("description", descAttr.Description);
                }
                if (titlAttr != null)
                {
                    _defaultAttributes.Add("product", titlAttr.Title);
                }
            }
        }
    }

    #endregion HelpGeneration

    /// <summary>
    /// This is a call back delegate to handle actual schema validation errors (using a specified schema).
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public void OnSchemaValidationError(
        object                  sender,
        ValidationEventArgs     args)
    {
        // Passed to XmlSchema.Read, so it reports problems in the schema itself, not in definition
        // files. Any event carrying an exception is rethrown as MetaDefinitionException, which
        // aborts the constructor.
        if (args.Exception != null)
        {
            throw new MetaDefinitionException(
                String.Format(
                    Strings.ERR_PARSEMETADEFINITION,                // text
                    args.Exception.Message),                       // {0}
                args.Exception);                                    // ExceptionArgReference
        }
    }

    /// <summary>
    /// Every enum-typed argument must resolve to an enum in the merged spec. If it has a default,
    /// that default, cast to string, must be one of the enum's values.
    /// </summary>
    private void ValidateEnumReferences()
    {
        ArgDefinition definition;

        foreach (KeyValuePair<string, ArgDefinition> kvp in _argumentDefinitions)
        {
            definition = kvp.Value;

            // we only care about enum parameters
            if (ArgumentKind.Enum != definition.Type)
            {
                continue;
            }

            // the enum referenced by this argument does not exist in the spec
            if(null == definition.ReferencedArgList)
            {
                ProcessExitCode.SetExitCode(ExitCode.InvalidEnumReference);
                throw new MetaDefinitionException(
                    String.Format(
                        Strings.ERR_INVALIDENUMREF,                 // message
                        definition.Name, definition.RefName));      // {0}, {1}
            }

            if (definition.HasDefault && !definition.ReferencedArgList.HasValue((string)definition.DefaultValueAsDerivedType))
            {
                ProcessExitCode.SetExitCode(ExitCode.InvalidEnumDefault);
                throw new MetaDefinitionException(
                    String.Format(
                        Strings.ERR_INVALIDENUMDEFAULT,             // message
                        definition.DefaultValueAsDerivedType, definition.ReferencedArgList.GetName(), definition.Name)); // {0}, {1}, {2}
            }
        }        
    }

    /// <summary>
    /// The argument must carry a compound specification with at least two sub-types. Every enum
    /// sub-type must name an enum that GetEnum can find with its case-sensitive lookup.
    /// </summary>
    private void CheckCompoundArgReferences(ArgDefinition argDefinition)
    {
        CompoundArgumentDefinition cDef = argDefinition.CompoundSpecification;

        // compound argument must have a compound type
        if (cDef == null)
        {
            throw new MetaDefinitionException(
                String.Format(
                    Strings.ERR_NOCOMPOUNDTYPE,                     // message
                    argDefinition.Name));                           // {0}
        }

        // check that the compound type is really compound (ie. at least two elements)
        if (cDef.SubTypeCount < 2)
        {
            throw new MetaDefinitionException(
                String.Format(
                    Strings.ERR_INVALIDCOMPOUNDTYPE,                // message
                    argDefinition.Name));                           // {0}
        }

        // check that any enum refs are valid in the spec
        for (int i = 0, size = cDef.SubTypeCount; i < size; i++)
        {
            SubTypeSpec subDef = cDef.GetSubType(i);
            if (ArgumentKind.Enum == subDef.Kind)
            {
                if (GetEnum(subDef.Ref) == null)
                {
                    ProcessExitCode.SetExitCode(ExitCode.InvalidEnumReference);
                    throw new MetaDefinitionException(
                        String.Format(
                            Strings.ERR_INVALIDCOMPOUNDENUMREF,     // message
                            argDefinition.Name, subDef.Ref, subDef.Display)); // {0} {1} {2}
                }
            }
        }
    }

    /// <summary>
    /// Only compound-kind arguments are checked; every other argument is passed over.
    /// </summary>
    private void ValidateCompoundReferences()
    {
        // loop through all args in the spec
        foreach (ArgDefinition argDefinition in _argumentDefinitions.Values)
        {
            if (ArgumentKind.Compound == argDefinition.Type)
            {
                CheckCompoundArgReferences(argDefinition);
            }
        }
    }

    /// <summary>
    /// Checks that the arguments required by an argument exist and do not contradict it.
    /// </summary>
    private void ValidateDependencies(ArgDefinition argDef)
    {
        // Depends lists the ids this argument requires. Null means there are none, and "*" entries
        // are skipped.
        string[] requiresIDs = argDef.Depends;
        if (requiresIDs == null)
        {
            return;
        }

        foreach (string id in requiresIDs)
        {
            if ("*" == id)
            {
                continue;
            }

            // if the ref is omitted we have an invalid dependency
            ArgDefinition depRef = HasAttribute(id);
            // The id is looked up by name, alias or undocumented alias, ignoring case; an id that
            // matches nothing makes the spec invalid.
            if (depRef == null)
            {
                throw new MetaDefinitionException(
                    String.Format(
                        Strings.ERR_UNDEFINEDDEPENDENCY,            // message
                        argDef.Name, id));                          // {0}, {1}
            }

            // make sure that not both a.requires(b) and b.excludes(a)
            if (depRef == argDef)
            {
                ProcessExitCode.SetExitCode(ExitCode.InvalidArgumentRelationship);
                throw new MetaDefinitionException(
                    String.Format(
                        Strings.ERR_SELFDEPENDENCY,                 // message
                        argDef.Name));                              // {0}
            }
            // The self check above compares references, and aliases map to the same object, so
            // depending on one's own alias is also a self-dependency. Here, a requiring b while b
            // excludes a throws.
            if (depRef.IsExcluded(argDef))
            {
                ProcessExitCode.SetExitCode(ExitCode.InvalidArgumentRelationship);
                throw new MetaDefinitionException(
                    String.Format(
                        Strings.ERR_EXCLUDINGDEPENDENCY,            // message
                        argDef.Name, id));                          // {0}, {1}
            }

            // make sure that ! both a.requires(b) and a.excludes(b)
            if (argDef.IsExcluded(id))
            {
                ProcessExitCode.SetExitCode(ExitCode.InvalidArgumentRelationship);
                throw new MetaDefinitionException(
                    String.Format(
                        Strings.ERR_BOTH,                           // message
                        id, argDef.Name));                          // {0}, {1}
            }
        }
    }

    private void ValidateAllDependencies()
    {
        foreach (ArgDefinition argDef in _argumentDefinitions.Values)
        {
            ValidateDependencies(argDef);
        }
    }

    /// <summary>
    /// Checks that the arguments excluded by an argument exist and do not contradict it.
    /// </summary>
    /// <param name="argDef"></param>
    private void ValidateExclusions(ArgDefinition argDef)
    {
        // A "*" entry is handled apart from named ids; each named id goes through the lookup and
        // contradiction checks that follow.
        string[] excludeIDs = argDef.Excludes;
        if (excludeIDs == null)
        {
            return;
        }

        foreach (string id in excludeIDs)
        {
            if (id == "*")
            {
                // "*" is accepted as-is when no argument is required. Otherwise the required list,
                // minus this argument, must be empty: with a and b required, a excluding "*"
                // leaves [b] and throws, while a lone required a excluding "*" passes. Removing
                // from that list is harmless, because the property builds a new list on every
                // call.
                if (!IsRequireOneOfDefined)
                    continue;

                IList<string> requireOneOfArgs = RequiredWithoutExclusionArgs;

                // remove the current argDef
                requireOneOfArgs.Remove(argDef.Name);

                // if there are more required args then can't have an * exclusion, as means two (or more) args can be excluded
                // by the same arg, which is not allowable
                if (requireOneOfArgs.Count > 0)
                {
                    ProcessExitCode.SetExitCode(ExitCode.InvalidArgumentRelationship);
                    throw new MetaDefinitionException(
                        String.Format(
                            Strings.ERR_REQUIREDEXCLUDED,       // message
                            argDef.Name,
                            TextFormatter.Join(requireOneOfArgs, "/", ", ")));
                }

                continue;
            }

            // if the ref is omitted we have an invalid exclusion
            ArgDefinition excRef = HasAttribute(id);
            if (excRef == null)
            {
                throw new MetaDefinitionException(
                    String.Format(
                        Strings.ERR_UNDEFINEDEXCLUSION,              // message
                        argDef.Name, id));                          // {0}, {1}
            }

            // make sure that not both a.excludes(b) and b.requires(a)
            if (excRef == argDef)
            {
                ProcessExitCode.SetExitCode(ExitCode.InvalidArgumentRelationship);
                throw new MetaDefinitionException(
                    String.Format(
                        Strings.ERR_SELFEXCLUSION,                  // message
                        argDef.Name));                              // {0}
            }
            // Mirror of the dependency check: a excluding b while b requires a can never be
            // satisfied.
            if (excRef.DependsOn(argDef))
            {
                ProcessExitCode.SetExitCode(ExitCode.InvalidArgumentRelationship);
                throw new MetaDefinitionException(
                    String.Format(
                        Strings.ERR_DEPENDENTEXCLUSION,             // message
                        argDef.Name, id));                          // {0}, {1}
            }

            // make sure that a.excludes(b) && !(a.isRequiredWithoutExclusion || b.isRequiredWithoutExclusion)
            if (excRef.IsRequired)
            {
                ProcessExitCode.SetExitCode(ExitCode.InvalidArgumentRelationship);
                throw new MetaDefinitionException(
                    String.Format(
                        Strings.ERR_REQUIREDEXCLUDED,               // message
                        argDef.Name,
                        ("/" + excRef.Name)
                        ));                                         // {0}, {1}
            }


            // Required arguments may not take part in an exclusion from either side. The previous
            // check rejects excluding a required argument, and this one rejects a required
            // argument that excludes another, reporting it as unusable.
            if (argDef.IsRequired)
            {
                ProcessExitCode.SetExitCode(ExitCode.UnusableArgument);
                throw new MetaDefinitionException(
                    String.Format(
                        Strings.ERR_UNUSABLEARGUMENT,               // message
                        argDef.Name,
                        (excRef.Name)
                        ));                                         // {0}, {1}
            }

            // make sure that ! both a.excludes(b) and a.requires(b)
            if (argDef.DependsOn(id))
            {
                throw new MetaDefinitionException(
                    String.Format(
                        Strings.ERR_BOTH,                           // message
                        id, argDef.Name));                          // {0}, {1}
            }
        }
    }

    /// <summary>
    /// spec meta definition root exclusions to catch an constraint of spec validation
    /// </summary>
    private void ValidateRootExclusions()
    {
        foreach (ArgDefinition argDef in _argumentDefinitions.Values)
        {
            ValidateExclusions(argDef);
        }
    }

    /// <summary>
    /// Runs last, after every cross-reference check has passed. Because of alias keys, the checks
    /// run once per key of an argument.
    /// </summary>
    private void PostProcessArgDefs()
    {
        foreach (ArgDefinition argDef in _argumentDefinitions.Values)
        {
            argDef.ValidateRange();
            argDef.ValidateDefinition();
        }
    }

    /// <summary>
    /// Appends the root's comma-separated requireOneOf names, trimmed, with empty pieces dropped,
    /// so "a, b,,c" adds a, b and c. It runs once per loaded file, so the common and main lists add
    /// up and repeated names are kept.
    /// </summary>
    private void ProcessRequireOneOfAttribute(XmlDocument xmlDoc)
    {
        // check for a require one of constraint
        if (xmlDoc.DocumentElement.HasAttribute("requireOneOf"))
        {
            if (_requireOneOfArgs == null)
            {
                _requireOneOfArgs = new List<string>();
            }

            string[] attArgNames = xmlDoc.DocumentElement.GetAttribute("requireOneOf").Split(new char[] {','});

            if (attArgNames != null)
            {
                foreach(string argName in attArgNames)
                {
                    string trimmed = argName.Trim();
                    if (trimmed.Length > 0)
                    {
                        _requireOneOfArgs.Add(trimmed);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps the latest definition of each argument, in the order the definitions were read.
    /// </summary>
    private void RecordForHelpPurposes(ArgDefinition argDef)
    {
        // Walks backwards so RemoveAt doesn't shift entries still to be checked. Names are
        // compared with ==, so only an exact-case match is removed. An override therefore moves to
        // the end: common help and verbose, followed by a main help, gives verbose then help.
        for (int i = _argDefsInOrderWithCommon.Count - 1; i >= 0; i--)
        {
            ArgDefinition recorded = _argDefsInOrderWithCommon[i];
            if (recorded.Name == argDef.Name)
            {
                _argDefsInOrderWithCommon.RemoveAt(i);
            }
        }
        _argDefsInOrderWithCommon.Add(argDef);
    }

    #region MergeDefinitionsWithInheritanceSupport

    /// <summary>
    /// Reads one definition file into the shared collections. isMainSpec marks the caller's file,
    /// whose root becomes Definition; the common file is read with it false.
    /// </summary>
    private void LoadMetaDefinition(
        XmlSchema       schema,
        Stream          metaDefinitionIn,
        bool            isMainSpec)
    {
        XmlDocument xmlDoc = new XmlDocument();
        // Both the document and the reader have their resolver cleared, so DTDs or entities
        // referenced from the XML are not fetched.
        xmlDoc.XmlResolver = null;
        XmlTextReader textReader = null;
        XmlReader schemaReader = null;
        XmlReaderSettings settings;

        try
        {
            textReader = new XmlTextReader(metaDefinitionIn);
            textReader.XmlResolver = null;
            // Without a schema, the document is read straight from the text reader and nothing is
            // validated; the constructor chooses this through schemaValidate.
            if (schema != null)
            {
                // The reader validates against the schema that was read; a violation throws an
                // XmlSchemaException.
                settings = new XmlReaderSettings();
                settings.Schemas.Add(schema);
                settings.ValidationType = ValidationType.Schema;
                schemaReader = XmlReader.Create(textReader, settings);
            }
            xmlDoc.Load(schema == null ? textReader : schemaReader);
        }
        catch (XmlSchemaException ex)
        {
            // Only schema violations are turned into MetaDefinitionException here. Malformed XML
            // raises XmlException, which passes through unchanged.
            ProcessExitCode.SetExitCode(ExitCode.InvalidMetaDefinition);
            throw new MetaDefinitionException(
                String.Format(
                    Strings.ERR_VALIDATEMETADEFINITION,             // message
                    ex),                                            // {0}
                ex);                                                // ExceptionArgReference
        }
        finally
        {
            // Close failures are swallowed so they can't replace an exception already leaving the
            // try block. The validating reader is closed before the text reader it wraps.
            if (schemaReader != null)
            {
                try
                {
                    schemaReader.Close();
                }
                catch (IOException)
                {
                }
                catch (XmlException)
                {
                }
                catch (XmlSchemaException)
                {
                }
            }
            if (textReader != null)
            {
                try
                {
                    textReader.Close();
                }
                catch (IOException)
                {
                }
                catch (XmlException)
                {
                }
            }
        }

        // The root must be in the expected schema namespace, and this check also applies to files
        // read without schema validation.
        if (xmlDoc.DocumentElement.NamespaceURI != "http://www.zalrilio.com/CommandLine/CommandLineMetaDefinition.xsd")
        {
            ProcessExitCode.SetExitCode(ExitCode.InvalidMetaDefinition);
            throw new MetaDefinitionException(
                String.Format(
                    Strings.ERR_INVALIDMETADEFNAMESPACE,            // message
                    "http://www.zalrilio.com/CommandLine/CommandLineMetaDefinition.xsd",
                    xmlDoc.DocumentElement.NamespaceURI));          // {0}, {1}
        }

        // Definition keeps the first main-spec root. The common file never sets it, so Definition
        // always refers to the caller's spec.
        if (Definition == null)
        {
            if (isMainSpec)
            {
                Definition = xmlDoc.DocumentElement;
            }
        }

        ProcessRequireOneOfAttribute(xmlDoc);

        // The root's name attribute is passed into every argument and enum built from this file,
        // and it names the file in override errors.
        string specFileName = xmlDoc.DocumentElement.Attributes["name"].Value;

        // add all the local args to the arg map, and check for duplicates
        // changed to allow inherited duplicates to be overriden.
        foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
        {
            if (!(node is XmlElement))
            {
                continue;
            }

            string elementName = node.Name;
            switch (elementName)
            {
                case "exitCode":
                    // Exit codes are only appended; entries from different files are not merged.
                    _exitCodes.Add(new ExitCodeSpec((XmlElement)node));
                    continue;

                case "argument":
                    ArgDefinition argDef = new ArgDefinition(
                        this, 
                        specFileName,
                        (XmlElement)node);

                    // A repeated key is a conflict when both definitions share the same
                    // IsDefinedInSpecFile value. Otherwise the new definition must be flagged
                    // ConfigurationOverride to replace the old one.
                    if (_argumentDefinitions.ContainsKey(argDef.Name))
                    {                            
                        if (_argumentDefinitions[argDef.Name].IsDefinedInSpecFile == argDef.IsDefinedInSpecFile)
                        {
                            // we have a name conflict in a single spec file, bad spec def!
                            ProcessExitCode.SetExitCode(ExitCode.DuplicateArgument);
                            throw new MetaDefinitionException(
                                String.Format(
                                    Strings.ERR_DUPLICATEARGDEF,        // message
                                    argDef.Name));                      // {0}                        
                        }

                        // we are overriding something
                        if (!argDef.ConfigurationOverride)
                        {
                            ProcessExitCode.SetExitCode(ExitCode.InvalidOverride);
                            throw new MetaDefinitionException(
                                String.Format(
                                    Strings.ERR_INVALIDARGOVERRIDE,     // message
                                    argDef.Name, specFileName));        // {0}, {1}
                        }

                        // to support overrides of nominal args, we have to remove 
                        // the nominal args before adding the new nominal arg
                        if (_argumentDefinitions[argDef.Name].HasAlias)
                        {
                            // The replaced definition's alias key is removed first, so it can't
                            // keep pointing at the old definition when the override uses another
                            // alias or none.
                            _argumentDefinitions.Remove(_argumentDefinitions[argDef.Name].Alias);
                        }
                    }

                    // supports overriding
                    _argumentDefinitions[argDef.Name] = argDef;

                    if (argDef.HasAlias)
                    {
                        // An existing alias key is allowed only when it belongs to the argument
                        // being overridden, meaning the same Name with a different
                        // IsDefinedInSpecFile. An alias used by another argument, or twice within
                        // the same kind of file, is a duplicate.
                        if (_argumentDefinitions.TryGetValue(argDef.Alias, out ArgDefinition nominalOverride))
                        {
                            if (nominalOverride.IsDefinedInSpecFile == argDef.IsDefinedInSpecFile
                                || nominalOverride.Name != argDef.Name)
                            {
                                ProcessExitCode.SetExitCode(ExitCode.DuplicateArgument);
                                throw new MetaDefinitionException(
                                    String.Format(
                                        Strings.ERR_DUPLICATEARGDEF,        // message
                                        argDef.Alias));               // {0}
                            }
                        }
                        _argumentDefinitions[argDef.Alias] = argDef;
                    }

                    if (argDef.UndocumentedAliases.Length > 0)
                    {
                        for (int i = 0; i < argDef.UndocumentedAliases.Length; i++)
                        {
                            var alias = argDef.UndocumentedAliases[i];
                            // The same rule holds for undocumented aliases. If common verbose
                            // lists vb and the overriding verbose lists vb again, the entry found
                            // is the older verbose and is replaced; if vb already belongs to
                            // another argument, this throws.
                            if (_argumentDefinitions.TryGetValue(alias, out ArgDefinition aliasOverride))
                            {
                                if (aliasOverride.IsDefinedInSpecFile == argDef.IsDefinedInSpecFile
                                    || aliasOverride.Name != argDef.Name)
                                {
                                    ProcessExitCode.SetExitCode(ExitCode.DuplicateArgument);
                                    throw new MetaDefinitionException(
                                        String.Format(
                                            Strings.ERR_DUPLICATEARGDEF,        // message
                                            alias));                        // {0}
                                }
                            }
                            _argumentDefinitions[alias] = argDef;
                        }
                    }

                    // Called after the map update, so the help order reflects this file's
                    // definition.
                    RecordForHelpPurposes(argDef);
                    break;

                case "enum":

                    EnumerationSpec enumDef = new EnumerationSpec(specFileName, (XmlElement)node);
                    // Same-name enums conflict when both report the same command-line name.
                    // Otherwise the new enum must declare itself an override before it replaces
                    // the old one.
                    if(_enumDefinitions.ContainsKey(enumDef.GetName()))
                    {
                        if (_enumDefinitions[enumDef.GetName()].GetCommandLineName() == enumDef.GetCommandLineName())
                        {
                            ProcessExitCode.SetExitCode(ExitCode.InvalidOverride);
                            throw new MetaDefinitionException(
                                String.Format(
                                    Strings.ERR_DUPLICATEENUMDEF,       // message
                                    enumDef.GetName()));                     // {0}
                        }
                        if (!enumDef.IsOverride())
                        {
                            ProcessExitCode.SetExitCode(ExitCode.InvalidOverride);
                            throw new MetaDefinitionException(
                                String.Format(
                                    Strings.ERR_INVALIDENUMOVERRIDE,    // message
                                    enumDef.GetName(), specFileName));       // {0}, {1}
                        }
                    }

                    _enumDefinitions[enumDef.GetName()] = enumDef;

                    break;

                default:

                    continue;
            }
        }

        // Relies on ExitCodeSpec's default comparison; List.Sort throws InvalidOperationException
        // if the type provides none.
        _exitCodes.Sort();
    }

    #endregion MergeDefinitionsWithInheritanceSupport

    /// <summary>
    /// Values in the spec file win over defaults drawn from the assembly; a default is used only
    /// when the spec has no such element.
    /// </summary>
    private string GetAttributeOrDefault(string key)
    {
        string value = GetChildText(key);
        if (value == null)
        {
            _defaultAttributes.TryGetValue(key, out value);
        }
        return value;
    }

    #endregion

    #region Internal Methods and Properties
        
    /// <summary>
    /// Returns the Argument definition with the chosen argument name
    /// </summary>
    /// <param name="argName"></param>
    /// <returns>The corresponding <c>ArgDefinition</c></returns>
    internal new ArgDefinition HasAttribute(
        string      argName)
    {
        // Returns null when no name, alias or undocumented alias matches, ignoring case. The
        // validators here treat null as an undefined reference.
        _argumentDefinitions.TryGetValue(argName, out ArgDefinition definition);

        return definition;
    }

    internal string Name => GetAttributeValue("name");

    internal IList<ExitCodeSpec> ExitCodeDefinitions => _exitCodes;

    internal IList<string> GetRequireOneOfArgs => _requireOneOfArgs;

    internal string ProductTitleLine => String.Format("{0} V{1}", GetAttributeOrDefault("product"), GetAttributeOrDefault("version"));

    internal string Copyright
    {
        get
        {
            string copyright = GetAttributeOrDefault("copyright");
            if (copyright == null)
            {
                return String.Empty;
            }
            copyright = copyright.Replace("(c)", "©");
            return copyright;
        }
    }

    internal string AdditionalInfo
    {
        get
        {
            string additional = GetAttributeOrDefault("additional");
            if (additional == null)
            {
                return String.Empty;
            }
            return additional;
        }
    }

    internal string Command => GetAttributeOrDefault("command");

    internal string Description => GetAttributeOrDefault("description");

    #endregion

    #region Public Methods and Properties

    /// <summary>
    /// Loads the common spec and validates both files against the schema.
    /// </summary>
    public CommandLineSpec(
        Stream      metaDefinitionIn
        ) : this(metaDefinitionIn, true)
    {}

    /// <summary>
    /// Validates against the schema; passing useCommon as false loads only the given stream.
    /// </summary>
    public CommandLineSpec(
        Stream      metaDefinitionIn,
        bool        useCommon
        ) : this(metaDefinitionIn, useCommon, true)
    {}

    /// <summary>
    /// Parses the chosen MetaDefinition
    /// </summary>
    /// <param name="metaDefinitionIn"> </param>
    /// <param name="useCommon"></param>
    /// <param name="schemaValidate">Allows skipping of schure validation for inherting to prevent missing but required top-level documentation elements</param>
    public CommandLineSpec(
        Stream      metaDefinitionIn,
        bool        useCommon,
        bool        schemaValidate
        )
    {

        // Load the XML schema used to validate the metadefinition file.
        Assembly thisAssembly = typeof(CommandLineSpec).Assembly;
        // Read only when validating. The same schema object then checks both the common and main
        // files, and problems in the schema itself reach OnSchemaValidationError.
        XmlSchema schema = null;

        if (schemaValidate)
        {
            schema = XmlSchema.Read(
                thisAssembly.GetManifestResourceStream("ZalriLio.Shared.Utils.CommandLine.CommandLineMetaDefinition.xsd"), new ValidationEventHandler(OnSchemaValidationError));
        }

        // Names, aliases and undocumented aliases are matched ignoring case under the invariant
        // culture, so "Out" and "out" collide.
        _argumentDefinitions = new Dictionary<string, ArgDefinition>(StringComparer.InvariantCultureIgnoreCase);
        _argDefsInOrderWithCommon = new List<ArgDefinition>();
        _enumDefinitions = new Dictionary<string, EnumerationSpec>();

        // add the common args (note that other definition files can override common args)
        if (useCommon)
        {
            // The common file is read first, with isMainSpec false, so arguments and enums in the
            // main file can override it.
            LoadMetaDefinition(schema, 
                thisAssembly.GetManifestResourceStream("ZalriLio.Shared.Utils.CommandLine.CommonCommandLineSpec.xml"), false);                    
        }

        PopulateDefaultAttributes();
        LoadMetaDefinition(schema, metaDefinitionIn, true);
        // Cross-checks run only after both files are merged, since either file's arguments may
        // refer to the other's.
        Finalise();
    }

    public void PrintHelp(TextWriter textWriter, bool indicateOptionalOutput)
    {
        // The printer is disposed when printing ends, including when it throws.
        using (HelpPrinter h = HelpWriterFactory.CreateWriter(indicateOptionalOutput))
        {
            h.PrintHelp(this, textWriter);
        }
    }

    public void PrintHelpToConsole(bool indicateOptionalOutput)
    {        
        PrintHelp(Console.Out, indicateOptionalOutput);
    }

    public void PrintProductTitleLine(TextWriter textWriter, bool indicateOptionalOutput)
    {
        using (HelpPrinter h = HelpWriterFactory.CreateWriter(indicateOptionalOutput))
        {
            h.PrintProductTitleLine(this, textWriter);
        }
    }

    public void PrintProductTitleLineToConsole(bool indicateOptionalOutput)
    {
        PrintProductTitleLine(Console.Out, indicateOptionalOutput);
    }

    /// <summary>
    /// True when any argument in the map is required; _requireOneOfArgs is not consulted.
    /// </summary>
    public bool IsRequireOneOfDefined
    {
        get
        {
            foreach (ArgDefinition definition in _argumentDefinitions.Values)
            {
                if (definition.IsRequired)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public IList<string> RequiredWithoutExclusionArgs
    {
        get
        {
            // Builds a new list on every call, so callers may change it. The Contains check drops
            // the repeats caused by alias keys that point to the same definition.
            IList<string> ret = new List<string>();
            foreach (ArgDefinition definition in _argumentDefinitions.Values)
            {
                if (definition.IsRequired && !ret.Contains(definition.Name))
                {
                    ret.Add(definition.Name);
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// Includes alias and undocumented-alias keys, so the same definition can appear under several
    /// keys.
    /// </summary>
    public IDictionary<string, ArgDefinition> ArgumentDefinitions => _argumentDefinitions;

    internal IList<ArgDefinition> ArgDefinitionsInOrder => _argDefsInOrderWithCommon;

    internal EnumerationSpec GetEnum(string enumDefName)
    {
        // Returns null for an unknown name; the lookup is case-sensitive.
        _enumDefinitions.TryGetValue(enumDefName, out var ret);
        return ret;
    }

    #endregion

    #region Finalise

    /// <summary>
    /// Finalise is not exposed as public so this instance is always fully loaded and operational when
    /// being used. This should not be an issue as this type is only used internally.
    /// </summary>
    private void Finalise()
    {
        //
        // Check enum references
        //
        ValidateEnumReferences();

        //
        // Check compound references
        //
        ValidateCompoundReferences();

        //
        // Check dependencies
        //
        ValidateAllDependencies();

        //
        // Check exclusions...
        // Note that we can not check multi way (i.e., not just arg-arg) exclusions until command line parsing
        // (because of the exclude group constraints)
        //
        ValidateRootExclusions();
        // Per-argument range and definition checks come last, so they only see a spec whose cross
        // references have all passed.
        PostProcessArgDefs();
    }

    #endregion Finalise
}

#endregion CommandLineSpec

#region Exceptions

/// <summary>
/// A [Serializable] exception needs the protected serialization constructor below to be rebuilt
/// when deserialized.
/// </summary>
[Serializable]
internal class MetaDefinitionException : CommandLineException2
{
    public MetaDefinitionException() {}
    public MetaDefinitionException(string              message            ) : base(message                        ) {}
    public MetaDefinitionException(string              message, 
                                   System.Exception    innerException     ) : base(message, innerException        ) {}
    protected MetaDefinitionException(
        SerializationInfo   info, 
        StreamingContext    context            ) : base(info   , context               ) {}
}

#endregion Exceptions

#region Security Permissions

/// <summary>
/// Same strong-name LinkDemand as the console classes, applied to direct callers of this base
/// class.
/// </summary>
[System.Security.Permissions.StrongNameIdentityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, 
PublicKey="0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
internal class CommandLineBase
{
    /// <summary>
    /// Protected, so instances exist only as part of a derived type.
    /// </summary>
    protected CommandLineBase() {}
}

#endregion

#endregion Internal Classes
