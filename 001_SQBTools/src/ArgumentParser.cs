using System;
using System.Collections.Generic;
using ZalriLio.Shared.Utils.CommandLine;

/// <summary>
/// Parses a command line against a CommandLineSpec. Each argument is "/name" or "/name:value"
/// ("-" may stand for "/"); names and aliases ignore case. Values are converted to the argument's
/// type and checked (range, enumeration), then the required, depends and excludes rules are
/// checked, and absent arguments with a default get it. Any error throws CommandLineException2
/// after setting the exit code.
/// </summary>
internal sealed class ArgumentParser
{
    private readonly CommandLineSpec spec;
    private readonly IDictionary<string, object> values = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

    public ArgumentParser(CommandLineSpec spec, string[] args)
    {
        this.spec = spec;
        if (args != null)
        {
            foreach (string arg in args)
            {
                ParseArgument(arg);
            }
        }
        // With /help the other arguments are only shown, not checked, so help works without
        // the required ones.
        if (GetValue("help") == null)
        {
            CheckRelations();
        }
        foreach (ArgDefinition definition in spec.ArgDefinitionsInOrder)
        {
            if (!values.ContainsKey(definition.Name) && definition.HasDefault)
            {
                values[definition.Name] = definition.DefaultValueAsDerivedType;
            }
        }
    }

    /// <summary>
    /// The value of the named argument (name or alias): true for a switch, the converted value
    /// for a single value, an object[] of parts for a compound value, and a List&lt;object&gt;
    /// when the argument takes several values or occurs several times. Null when absent and
    /// without default.
    /// </summary>
    public object GetValue(string name)
    {
        ArgDefinition definition = spec.HasAttribute(name);
        object value;
        if (definition == null || !values.TryGetValue(definition.Name, out value))
        {
            return null;
        }
        return value;
    }

    private static CommandLineException2 Error(string format, params object[] args)
    {
        ProcessExitCode.SetExitCode(ExitCode.InvalidCommandLine);
        return new CommandLineException2(string.Format(format, args));
    }

    private void ParseArgument(string arg)
    {
        if (arg.Length < 2 || (arg[0] != '/' && arg[0] != '-'))
        {
            throw Error(Strings.ERR_UNEXPECTEDVALUE, arg);
        }
        int colon = arg.IndexOf(':');
        string name = colon < 0 ? arg.Substring(1) : arg.Substring(1, colon - 1);
        string text = colon < 0 ? null : arg.Substring(colon + 1);

        ArgDefinition definition = spec.HasAttribute(name);
        if (definition == null)
        {
            throw Error(Strings.ERR_UNKNOWNARGUMENT, arg);
        }
        if (!definition.Supported)
        {
            throw Error(Strings.ERR_UNSUPPORTEDARGUMENT, definition.Name);
        }
        bool repeated = values.ContainsKey(definition.Name);
        if (repeated && definition.Occurrences != ArgOccurrence.Multi)
        {
            throw Error(Strings.ERR_REPEATEDARGUMENT, definition.Name);
        }

        if (definition.Values == ArgValues.None)
        {
            if (text != null)
            {
                throw Error(Strings.ERR_NOVALUEALLOWED, definition.Name);
            }
            values[definition.Name] = true;
            return;
        }
        if (string.IsNullOrEmpty(text))
        {
            throw Error(Strings.ERR_VALUEREQUIRED, definition.Name);
        }

        List<object> converted = new List<object>();
        if (definition.Values == ArgValues.Multi && definition.Type != ArgumentKind.Compound)
        {
            foreach (string part in text.Split(definition.ValueSeparator))
            {
                converted.Add(Convert(definition, definition.Type, definition.RefName, part));
            }
        }
        else
        {
            converted.Add(Convert(definition, definition.Type, definition.RefName, text));
        }

        if (definition.Values == ArgValues.Multi || definition.Occurrences == ArgOccurrence.Multi)
        {
            object existing;
            List<object> list = values.TryGetValue(definition.Name, out existing) ? (List<object>)existing : new List<object>();
            list.AddRange(converted);
            values[definition.Name] = list;
        }
        else
        {
            values[definition.Name] = converted[0];
        }
    }

    /// <summary>
    /// Numbers are range-checked by the definition; enumeration values (names or aliases) come
    /// back as the value's name; a compound value is split into its sub-types.
    /// </summary>
    private object Convert(ArgDefinition definition, ArgumentKind kind, string enumRef, string text)
    {
        switch (kind)
        {
            case ArgumentKind.Int:
            case ArgumentKind.Long:
            case ArgumentKind.Float:
            case ArgumentKind.Double:
                definition.Validate(text);
                return definition.ParseValue(text);
            case ArgumentKind.Enum:
                EnumerationSpec enumeration = spec.GetEnum(enumRef);
                if (enumeration == null || !enumeration.HasValue(text))
                {
                    throw Error(Strings.ERR_INVALIDENUMVALUE, definition.Name, text);
                }
                return enumeration[text].GetName();
            case ArgumentKind.Compound:
                CompoundArgumentDefinition compound = definition.CompoundSpecification;
                string[] parts = text.Split(definition.ValueSeparator);
                if (parts.Length != compound.SubTypeCount)
                {
                    throw Error(Strings.ERR_COMPOUNDVALUECOUNT, definition.Name, compound.SubTypeCount, definition.ValueSeparator);
                }
                object[] result = new object[parts.Length];
                for (int i = 0; i < parts.Length; i++)
                {
                    SubTypeSpec subType = compound.GetSubType(i);
                    result[i] = subType.Kind == ArgumentKind.Compound ? parts[i] : Convert(definition, subType.Kind, subType.Ref, parts[i]);
                }
                return result;
            default:
                return text;
        }
    }

    private void CheckRelations()
    {
        List<string> missing = new List<string>();
        foreach (ArgDefinition definition in spec.ArgDefinitionsInOrder)
        {
            if (!values.ContainsKey(definition.Name))
            {
                if (definition.IsRequired)
                {
                    missing.Add(definition.Name);
                }
                continue;
            }
            foreach (string required in definition.Depends)
            {
                if (required != "*" && GetValue(required) == null)
                {
                    throw Error(Strings.ERR_MISSINGDEPENDENCY, definition.Name, required);
                }
            }
            foreach (ArgDefinition other in spec.ArgDefinitionsInOrder)
            {
                if (other != definition && values.ContainsKey(other.Name) && definition.IsExcluded(other))
                {
                    throw Error(Strings.ERR_EXCLUDEDARGUMENT, definition.Name, other.Name);
                }
            }
        }
        if (missing.Count > 0)
        {
            throw Error(Strings.ERR_MISSINGREQUIRED, TextFormatter.Join(missing, "/", ", "));
        }
    }
}
