/*
 * Describes one command-line argument from a single XML element of a command-line spec. It covers
 * the argument's type, aliases, default, numeric range, how often it may occur, whether it takes
 * values, and which other arguments it excludes or depends on. Each property reads its attribute
 * through the base class on every access, so nothing is cached except the compound definition.
 * ValidateDefinition checks switch and range rules, and ValidateRange checks the min/max bounds
 * and then the default. Validate checks a value supplied on the command line against the bounds.
 * Each failure sets a ProcessExitCode before throwing: MetaDefinitionException for faults in the
 * spec, CommandLineException2 for bad user input.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Shared.Utils.CommandLine;
using System.Xml;
using System.Collections;

internal sealed class ArgDefinition : DefinitionBase {
    /// <summary>
    /// Maps the lowercase type names used in the "type" attribute to kinds. The dictionary uses the
    /// default case-sensitive string comparer, so "Int" is not found and is treated as a string.
    /// </summary>
    private static readonly IDictionary<string, ArgumentKind> ArgNameTypeMap;
    private readonly CommandLineSpec _cmdLineSpec;
    private readonly string _cmdLineSpecName;
    private readonly CompoundArgumentDefinition _compoundDef;

    static ArgDefinition() {
        ArgNameTypeMap = new Dictionary<string, ArgumentKind>();
        ArgNameTypeMap["string"] = ArgumentKind.String;
        ArgNameTypeMap["file"] = ArgumentKind.File;
        ArgNameTypeMap["directory"] = ArgumentKind.Folder;
        ArgNameTypeMap["int"] = ArgumentKind.Int;
        ArgNameTypeMap["long"] = ArgumentKind.Long;
        ArgNameTypeMap["float"] = ArgumentKind.Float;
        ArgNameTypeMap["double"] = ArgumentKind.Double;
        ArgNameTypeMap["enum"] = ArgumentKind.Enum;
        ArgNameTypeMap["compound"] = ArgumentKind.Compound;
    }

    /// <summary>
    /// A missing name and an unknown name both resolve to String. For example, "integer" becomes
    /// String, so a misspelled type quietly makes the argument textual.
    /// </summary>
    internal static ArgumentKind GetType(string sType) {
        if (String.IsNullOrEmpty(sType)) {
            return ArgumentKind.String;
        }
        ArgumentKind retval;
        if (!ArgNameTypeMap.TryGetValue(sType, out retval)) {
            return ArgumentKind.String;
        }
        return retval;
    }

    /// <summary>
    /// Only compound arguments build a nested definition, from the "compoundDefinition" entry of
    /// the base Definition; for every other kind _compoundDef stays null.
    /// </summary>
    internal ArgDefinition(CommandLineSpec parent, string cmdLineSpecName, XmlElement argSpec) : base(argSpec) {
        _cmdLineSpec = parent;
        _cmdLineSpecName = cmdLineSpecName;
        if (ArgumentKind.Compound == Type) {
            _compoundDef = new CompoundArgumentDefinition(base.Definition["compoundDefinition"]);
        }
    }

    public bool HasAlias {
        get {
            return !String.IsNullOrEmpty(this.Alias);
        }
    }

    public string Alias {
        get {
            return GetAttributeValue("alias");
        }
    }

    /// <summary>
    /// Splits on both ';' and ','. For example, "a;b,c" gives three aliases. Empty entries are
    /// kept, so "a,,b" also yields an empty string.
    /// </summary>
    public string[] UndocumentedAliases {
        get {
            string aliasesString = GetAttributeValue("undocumentedaliases");
            if (String.IsNullOrEmpty(aliasesString)) {
                return new string[0];
            }
            return aliasesString.Split(new Char[] { ';', ',' });
        }
    }

    /// <summary>
    /// Same value as Message: both read the "name" attribute.
    /// </summary>
    internal string Name {
        get {
            return Message;
        }
    }

    /// <summary>
    /// The name of the spec file that defines this argument; two definitions from the same file
    /// are duplicates, one from each file is an override.
    /// </summary>
    internal string IsDefinedInSpecFile {
        get {
            return _cmdLineSpecName;
        }
    }

    /// <summary>
    /// False hides the argument from the help; "visible" is true when absent.
    /// </summary>
    public bool Visible {
        get {
            return GetBoolAttribute("visible", true);
        }
    }

    /// <summary>
    /// An empty "default" attribute counts as having no default.
    /// </summary>
    public bool HasDefault {
        get {
            return !String.IsNullOrEmpty(this.Default);
        }
    }

    private string Default {
        get {
            return GetAttributeValue("default");
        }
    }

    /// <summary>
    /// Converts the default text to the CLR type that matches Type, e.g. "42" on an Int argument
    /// becomes a boxed 42. Compound has no case, so it returns null. FormatException and
    /// OverflowException from Parse propagate to the caller; ValidateDefaultInRange turns them into
    /// definition errors.
    /// </summary>
    public object DefaultValueAsDerivedType {
        get {
            string arg = Default;
            if (!String.IsNullOrEmpty(arg)) {
                switch (Type) {
                    case ArgumentKind.String:
                        return arg;
                    case ArgumentKind.File:
                        return arg;
                    case ArgumentKind.Folder:
                        return arg;
                    case ArgumentKind.Int:
                        return Int32.Parse(arg);
                    case ArgumentKind.Long:
                        return Int64.Parse(arg);
                    case ArgumentKind.Float:
                        return Single.Parse(arg);
                    case ArgumentKind.Double:
                        return Double.Parse(arg);
                    case ArgumentKind.Enum:
                        return arg;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// When "delimiter" is absent the separator is a comma; otherwise only its first character is
    /// used, so ";|" gives ';'.
    /// </summary>
    public char ValueSeparator {
        get {
            string delim = GetAttributeValue("delimiter");
            if (delim == null) {
                return ',';
            }
            return delim[0];
        }
    }

    /// <summary>
    /// Splits on commas only, unlike UndocumentedAliases, and does not trim, so "a, b" yields " b"
    /// with a leading space.
    /// </summary>
    private string[] GetCMDLineSpecNames(string attribute) {
        string depValue = GetAttributeValue(attribute);
        if (String.IsNullOrEmpty(depValue)) {
            return new string[0];
        }
        return depValue.Split(new Char[] { ',' });
    }
    public string[] Excludes {
        get {
            return GetCMDLineSpecNames("excludes");
        }
    }
    public string[] Depends {
        get {
            return GetCMDLineSpecNames("depends");
        }
    }
    /// <summary>
    /// Names are compared exactly. A "*" entry in "excludes" matches every argument name.
    /// </summary>
    public bool IsExcluded(string argname) {
        string[] excludes = Excludes;
        if (excludes == null) {
            return false;
        }
        return Array.IndexOf<string>(excludes, argname) >= 0 || Array.IndexOf<string>(excludes, "*") >= 0;
    }
    public bool IsExcluded(ArgDefinition argDef) {
        return IsExcluded(argDef.Message);
    }
    /// <summary>
    /// Same matching as IsExcluded, against the "depends" list; "*" means the argument depends on
    /// any argument.
    /// </summary>
    public bool DependsOn(string argname) {
        string[] depends = Depends;
        if (depends == null) {
            return false;
        }
        return Array.IndexOf<string>(depends, argname) >= 0 || Array.IndexOf<string>(depends, "*") >= 0;
    }
    public bool DependsOn(ArgDefinition argDef) {
        return DependsOn(argDef.Message);
    }
    public string Message {
        get {
            return GetAttributeValue("name");
        }
    }
    /// <summary>
    /// A missing or unrecognised "occurrences" value means Single.
    /// </summary>
    public ArgOccurrence Occurrences {
        get {
            string occurrences = GetAttributeValue("occurrences");
            switch (occurrences) {
                case "single":
                    return ArgOccurrence.Single;
                case "multi":
                    return ArgOccurrence.Multi;
            }
            return ArgOccurrence.Single;
        }
    }

    internal bool ConfigurationOverride {
        get {
            return GetBoolAttribute("override", false);
        }
    }
    /// <summary>
    /// Only the exact lowercase text "true" makes the argument required; "True" or "yes" leave it
    /// optional.
    /// </summary>
    public bool IsRequired {
        get {
            string required = GetAttributeValue("required");
            if ("true" == required) {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Supported unless the attribute is exactly "false".
    /// </summary>
    public bool Supported {
        get {
            string supported = GetAttributeValue("supported");
            if ("false" == supported) {
                return false;
            }
            return true;
        }
    }
    public bool Deprecated {
        get {
            return GetBoolAttribute("deprecated", false);
        }
    }
    public ArgumentKind Type {
        get {
            return GetType(GetAttributeValue("type"));
        }
    }

    public bool IsNumeric {
        get {
            switch (Type) {
                case ArgumentKind.Double:
                case ArgumentKind.Float:
                case ArgumentKind.Int:
                case ArgumentKind.Long:
                    return true;
                default:
                    return false;
            }
        }
    }

    //min and max only exist for numeric parameters
    public ValueType Min {
        // A missing "min" falls back to the most negative value of the type, e.g. Int32.MinValue
        // for Int. A non-numeric kind sets InternalError and throws InvalidOperationException.
        // Parse errors in the attribute propagate, and ValidateRange reports them.
        get {
            string minString = GetAttributeValue("min");
            switch(Type) {
                case ArgumentKind.Double:
                    return minString == null ? Double.MinValue : Double.Parse(minString);
                case ArgumentKind.Float:
                    return minString == null ? Single.MinValue : Single.Parse(minString);
                case ArgumentKind.Int:
                    return minString == null ? Int32.MinValue : Int32.Parse(minString);
                case ArgumentKind.Long:
                    return minString == null ? Int64.MinValue : Int64.Parse(minString);
                default:
                    ProcessExitCode.SetExitCode(ExitCode.InternalError);
                    throw new InvalidOperationException(string.Format(ArgDefinitionStrings.ERR_CONVERTTOINT, Type.ToString(), Message));
            }
        }
    }

    private String MinValueString {
        get {
            return GetAttributeValue("min");
        }
    }

    public ValueType Max {
        // Mirrors Min: a missing "max" falls back to the largest value of the type, and parse
        // errors propagate to ValidateRange.
        get {
            string maxString = GetAttributeValue("max");
            switch (Type) {
                case ArgumentKind.Double:
                    return maxString == null ? Double.MaxValue : Double.Parse(maxString);
                case ArgumentKind.Float:
                    return maxString == null ? Single.MaxValue : Single.Parse(maxString);
                case ArgumentKind.Int:
                    return maxString == null ? Int32.MaxValue : Int32.Parse(maxString);
                case ArgumentKind.Long:
                    return maxString == null ? Int64.MaxValue : Int64.Parse(maxString);
                default:
                    ProcessExitCode.SetExitCode(ExitCode.InternalError);
                    throw new InvalidOperationException(string.Format(ArgDefinitionStrings.ERR_CONVERTTOINT, Type.ToString(), Message));
            }
        }
    }

    private String MaxValueString {
        get {
            ProcessExitCode.SetExitCode(ExitCode.InternalError);
            return GetAttributeValue("max");
        }
    }

    /// <summary>
    /// Called at the end of ValidateRange. A default that cannot be parsed sets
    /// InvalidDefaultValue. Each case unboxes to its own exact type because unboxing a boxed int as
    /// double would throw. For example, min "1", max "10" and default "12" on an Int argument fail
    /// with ERR_OUTOFRANGE.
    /// </summary>
    private void ValidateDefaultInRange() {
        if (!IsNumeric || !HasDefault) {
            return;
        }
        ValueType value = null;
        try {
            value = (ValueType)DefaultValueAsDerivedType;
        } catch (FormatException e) {
            ProcessExitCode.SetExitCode(ExitCode.InvalidDefaultValue);
            throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_INVALUETYPE, Message, Type.ToString(), Default), e);
        } catch (OverflowException e) {
            ProcessExitCode.SetExitCode(ExitCode.InvalidDefaultValue);
            throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_INVALUETOBIG, Message, Type.ToString(), Default), e);
        }
        switch (Type) {
            case ArgumentKind.Double:
                if ((double)value < (double)Min || (double)value > (double)Max) {
                    ProcessExitCode.SetExitCode(ExitCode.InvalidDefaultValue);
                    throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_OUTOFRANGE, Message, value));
                }
                break;
            case ArgumentKind.Float:
                if ((float)value < (float)Min || (float)value > (float)Max) {
                    ProcessExitCode.SetExitCode(ExitCode.InvalidDefaultValue);
                    throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_OUTOFRANGE, Message, value));
                }
                break;
            case ArgumentKind.Int:
                if ((int)value < (int)Min || (int)value > (int)Max) {
                    ProcessExitCode.SetExitCode(ExitCode.InvalidDefaultValue);
                    throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_OUTOFRANGE, Message, value));
                }
                break;
            case ArgumentKind.Long:
                if ((long)value < (long)Min || (long)value > (long)Max) {
                    ProcessExitCode.SetExitCode(ExitCode.InvalidDefaultValue);
                    throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_OUTOFRANGE, Message, value));
                }
                break;
            default:
                ProcessExitCode.SetExitCode(ExitCode.InternalError);
                throw new SystemException();
        }
    }

    /// <summary>
    /// Min and Max are parsed in separate try blocks so the error names the faulty bound. Equal
    /// bounds are allowed, and only min greater than max fails. The default is checked last, after
    /// both bounds are known to be valid.
    /// </summary>
    internal void ValidateRange() {
        if (!IsNumeric) {
            return;
        }
        ValueType minimum;
        try {
            minimum = Min;
        } catch (FormatException e) {
            ProcessExitCode.SetExitCode(ExitCode.InvalidRangeDefinition);
            throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_MIN_TYPEINVALID, Message, Type.ToString(), MinValueString), e);
        } catch (OverflowException e) {
            ProcessExitCode.SetExitCode(ExitCode.InvalidRangeDefinition);
            throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_INVALUETOOBIG, Message, MinValueString, Type.ToString()), e);
        }

        ValueType maximum;
        try {
            maximum = Max;
        } catch (FormatException e) {
            ProcessExitCode.SetExitCode(ExitCode.InvalidRangeDefinition);
            throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_MAX_TYPEINVALID, Message, Type.ToString(), MaxValueString), e);
        } catch (OverflowException e) {
            ProcessExitCode.SetExitCode(ExitCode.InvalidRangeDefinition);
            throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_MAX_INVALUETOOBIG, Message, MaxValueString, Type.ToString()), e);
        }

        switch (Type) {
            case ArgumentKind.Double:
                if ((double)minimum > (double)maximum) {
                    ProcessExitCode.SetExitCode(ExitCode.InvalidRangeDefinition);
                    throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_MINLTMAX, Message));
                }
                break;
            case ArgumentKind.Float:
                if ((float)minimum > (float)maximum) {
                    ProcessExitCode.SetExitCode(ExitCode.InvalidRangeDefinition);
                    throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_MINLTMAX, Message));
                }
                break;
            case ArgumentKind.Int:
                if ((int)minimum > (int)maximum) {
                    ProcessExitCode.SetExitCode(ExitCode.InvalidRangeDefinition);
                    throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_MINLTMAX, Message));
                }
                break;
            case ArgumentKind.Long:
                if ((long)minimum > (long)maximum) {
                    ProcessExitCode.SetExitCode(ExitCode.InvalidRangeDefinition);
                    throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_MINLTMAX, Message));
                }
                break;
            default:
                ProcessExitCode.SetExitCode(ExitCode.InternalError);
                throw new SystemException();
        }
        ValidateDefaultInRange();
    }

    /// <summary>
    /// Uses ToString, so both strings and already-boxed numbers are accepted. Double.Parse and the
    /// others use the current culture, so "1,5" versus "1.5" depends on the machine settings.
    /// </summary>
    public ValueType ParseValue(object value) {
        if (!IsNumeric) {
            ProcessExitCode.SetExitCode(ExitCode.InternalError);
            throw new InvalidOperationException(string.Format(ArgDefinitionStrings.ERR_CONVERTTOINT, Type.ToString(), Message));
        }
        string valueString = value.ToString();
        switch (Type) {
            case ArgumentKind.Double:
                return Double.Parse(valueString);
            case ArgumentKind.Float:
                return Single.Parse(valueString);
            case ArgumentKind.Int:
                return Int32.Parse(valueString);
            case ArgumentKind.Long:
                return Int64.Parse(valueString);
            default:
                ProcessExitCode.SetExitCode(ExitCode.InternalError);
                throw new SystemException();
        }
    }

    /// <summary>
    /// Both bounds are inclusive and are re-read and re-parsed from the attributes on every call.
    /// </summary>
    public bool IsInRange(ValueType value) {
        if (!IsNumeric) {
            ProcessExitCode.SetExitCode(ExitCode.InternalError);
            throw new InvalidOperationException(string.Format(ArgDefinitionStrings.ERR_CONVERTTOINT, Type.ToString(), Message));
        }
        switch (Type) {
            case ArgumentKind.Double:
                return (double)Min <= (double)value && (double)value <= (double)Max;
            case ArgumentKind.Float:
                return (float)Min <= (float)value && (float)value <= (float)Max;
            case ArgumentKind.Int:
                return (int)Min <= (int)value && (int)value <= (int)Max;
            case ArgumentKind.Long:
                return (long)Min <= (long)value && (long)value <= (long)Max;
            default:
                ProcessExitCode.SetExitCode(ExitCode.InternalError);
                throw new SystemException();
        }
    }

    public void EnsureInRange(ValueType value) {
        // The error message reports the offending value together with both bounds.
        if (!IsInRange(value)) {
            ProcessExitCode.SetExitCode(ExitCode.ValueOutOfRange);
            throw new CommandLineException2(string.Format(ArgDefinitionStrings.ERR_REQUIREDINRANGE, Message, value, Min, Max));
        }
    }

    /// <summary>
    /// Only meaningful for numeric arguments: ParseValue throws InvalidOperationException
    /// otherwise, and that is not caught here. Bad text maps to InvalidValueFormat and a number too
    /// large for the type maps to ValueTooLarge, each rethrown as CommandLineException2.
    /// </summary>
    public void Validate(object obj) {
        try {
            EnsureInRange(ParseValue(obj));
        } catch (FormatException e) {
            ProcessExitCode.SetExitCode(ExitCode.InvalidValueFormat);
            throw new CommandLineException2(string.Format(ArgDefinitionStrings.ERR_REQUIREDINRANGE, Message, obj, Min, Max), e);
        } catch (OverflowException e) {
            ProcessExitCode.SetExitCode(ExitCode.ValueTooLarge);
            throw new CommandLineException2(string.Format(ArgDefinitionStrings.ERR_VALUE_TOO_BIG, Message, obj, Min, Max), e);
        }
    }

    /// <summary>
    /// A switch (Values is None, which includes a missing "values" attribute) must occur once and
    /// may have neither range nor default. An argument that takes values but is not numeric may not
    /// declare min or max.
    /// </summary>
    public void ValidateDefinition() {
        if (ArgValues.None == this.Values) {
            if (ArgOccurrence.Single != this.Occurrences) {
                ProcessExitCode.SetExitCode(ExitCode.InvalidSwitchDefinition);
                throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_NONZEROVALUES, Message));
            }

            if (HasAttribute("max") || HasAttribute("min")) {
                ProcessExitCode.SetExitCode(ExitCode.InvalidSwitchDefinition);
                throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_NOMINMAX, Message));
            }

            if (HasDefault) {
                ProcessExitCode.SetExitCode(ExitCode.InvalidSwitchDefinition);
                throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_NODEFAULT, Message));
            }
        } else if (!IsNumeric) {
            if (HasAttribute("max") || HasAttribute("min")) {
                ProcessExitCode.SetExitCode(ExitCode.RangeNotAllowed);
                throw new MetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_RANGE_NOTALLOWED, Message));
            }
        }
    }
    public CompoundArgumentDefinition CompoundSpecification {
        get {
            return _compoundDef;
        }
    }
    /// <summary>
    /// Help text uses the "valueDisplayName" attribute when set, otherwise the argument name.
    /// </summary>
    public string ValueDisplayName {
        get {
            string valueDisplay = GetAttributeValue("valueDisplayName");
            if (!String.IsNullOrEmpty(valueDisplay)) {
                return valueDisplay;
            }
            return this.Message;
        }
    }

    /// <summary>
    /// An empty "ref" attribute is normalised to null.
    /// </summary>
    public string RefName {
        get {
            string retVal = GetAttributeValue("ref");
            if (!String.IsNullOrEmpty(retVal)) {
                return retVal;
            }
            return null;
        }
    }

    /// <summary>
    /// A missing or unrecognised "values" attribute means None, so the argument is treated as a
    /// switch.
    /// </summary>
    public ArgValues Values {
        get {
            string values = GetAttributeValue("values");
            switch (values) {
                case "none":
                    return ArgValues.None;
                case "single":
                    return ArgValues.Single;
                case "multi":
                    return ArgValues.Multi;
            }
            return ArgValues.None;
        }
    }

    /// <summary>
    /// Looks up the enumeration named by RefName in the owning spec on each access; RefName can be
    /// null when no "ref" is set.
    /// </summary>
    public EnumerationSpec ReferencedArgList {
        get {
            return _cmdLineSpec.GetEnum(this.RefName);
        }
    }
}
