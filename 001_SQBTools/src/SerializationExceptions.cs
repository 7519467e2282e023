/*
 * Defines a family of serializable exceptions rooted in one base class, each carrying details such
 * as a file name, type name, parameter name or version. The details are not kept in fields.
 * Private setters called from the constructors write each one into the exception's Data
 * dictionary, under a string key that names a class and the property. Getters read them back by
 * casting that entry to string. Because the values live in Data, the serialization constructors
 * only forward to the base, and the details travel with Data when the exception is serialized.
 */
using System;
using System.Runtime.Serialization;

/// <summary>
/// Common base for all the serialization errors below, so one catch clause can handle any of them;
/// it adds no data of its own.
/// </summary>
[Serializable]
internal class SerializationBaseException : Exception
{
    public SerializationBaseException() { }
    public SerializationBaseException(string message) : base(message) { }
    public SerializationBaseException(string message, Exception innerException) : base(message, innerException) { }
    /// <summary>
    /// Serialization constructor. The subclasses keep their details in Data rather than in fields,
    /// so they only need to forward along this chain.
    /// </summary>
    protected SerializationBaseException(
        SerializationInfo info,
        StreamingContext context)
        : base(info, context)
    {
    }
}

/// <summary>
/// Failure tied to one file, whose name is kept in Data and exposed through FileName.
/// </summary>
[Serializable]
internal class SerializationInvalidFileException : SerializationBaseException
{
    /// <summary>
    /// The single-argument form takes a file name, not a message, so Message is left to the default
    /// text that Exception supplies.
    /// </summary>
    public SerializationInvalidFileException(string fileName) { SetFileName(fileName); }
    public SerializationInvalidFileException(string message, string fileName) : base(message) { SetFileName(fileName); }
    public SerializationInvalidFileException(string message, string fileName, Exception innerException)
        : base(message, innerException) { SetFileName(fileName); }
    protected SerializationInvalidFileException(
        SerializationInfo info,
        StreamingContext context)
        : base(info, context)
    {
    }

    public string FileName
    {
        // The cast yields null when no entry exists under this key.
        get { return (string)Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationInvalidFileException.FileName"]; }
    }

    /// <summary>
    /// Private, so derived classes cannot call it. They set the file name by passing it to one of
    /// this class's constructors instead.
    /// </summary>
    private void SetFileName(string value)
    {
        Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationInvalidFileException.FileName"] = value;
    }
}

/// <summary>
/// Adds the offending type name to an invalid-file error; a catch for
/// SerializationInvalidFileException also catches this type.
/// </summary>
[Serializable]
internal class SerializationInvalidFileTypeException : SerializationInvalidFileException
{
    /// <summary>
    /// The base constructor stores the file name first, then the type name goes under this class's
    /// own key.
    /// </summary>
    public SerializationInvalidFileTypeException(string fileName, string typeName) : base(fileName) { SetTypeName(typeName); }
    public SerializationInvalidFileTypeException(string message, string fileName, string typeName) : base(message, fileName) { SetTypeName(typeName); }
    protected SerializationInvalidFileTypeException(
        SerializationInfo info,
        StreamingContext context)
        : base(info, context)
    {
    }

    /// <summary>
    /// Hides the base FileName and returns the same stored file name, so reading FileName through
    /// this type and through the base type gives the same value.
    /// </summary>
    public new string FileName
    {
        get { return base.FileName; }
    }

    public string TypeName
    {
        get { return (string)Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationInvalidFileTypeException.TypeName"]; }
    }

    private void SetTypeName(string value)
    {
        Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationInvalidFileTypeException.TypeName"] = value;
    }
}

/// <summary>
/// Derives directly from the base rather than from SerializationInvalidFileException. It therefore
/// keeps its own FileName under its own key, and handlers for invalid-file errors do not catch it.
/// </summary>
[Serializable]
internal class SerializationParameterConversionException : SerializationBaseException
{
    /// <summary>
    /// Arguments come as parameter name then file name, the reverse of the missing- and
    /// absent-parameter exceptions below.
    /// </summary>
    public SerializationParameterConversionException(
        string paramName, string fileName) { SetFileName(fileName); SetParamName(paramName); }
    public SerializationParameterConversionException(
        string message, string paramName, string fileName)
        : base(message) { SetFileName(fileName); SetParamName(paramName); }
    public SerializationParameterConversionException(string message, string paramName, string fileName, Exception innerException)
        : base(message, innerException) { SetFileName(fileName); SetParamName(paramName); }
    protected SerializationParameterConversionException(
        SerializationInfo info,
        StreamingContext context)
        : base(info, context)
    {
    }

    public string ParamName
    {
        get { return (string)Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationParameterConversionException.ParamName"]; }
    }

    private void SetParamName(string value)
    {
        Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationParameterConversionException.ParamName"] = value;
    }

    public string FileName
    {
        get { return (string)Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationParameterConversionException.FileName"]; }
    }

    /// <summary>
    /// Separate from the private SetFileName of SerializationInvalidFileException; the two classes
    /// store file names under different keys.
    /// </summary>
    private void SetFileName(string value)
    {
        Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationParameterConversionException.FileName"] = value;
    }
}

/// <summary>
/// Reports a parameter whose type is not supported, holding both the parameter name and the type
/// name.
/// </summary>
[Serializable]
internal class SerializationNotSupportedException : SerializationBaseException
{
    public SerializationNotSupportedException(string paramName, string typeName) { SetTypeName(typeName); SetParamName(paramName); }
    public SerializationNotSupportedException(string message, string paramName, string typeName)
        : base(message) { SetTypeName(typeName); SetParamName(paramName); }
    protected SerializationNotSupportedException(
        SerializationInfo info,
        StreamingContext context)
        : base(info, context)
    {
    }

    public string ParamName
    {
        get { return (string)Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationNotSupportedException.ParamName"]; }
    }

    private void SetParamName(string value)
    {
        Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationNotSupportedException.ParamName"] = value;
    }

    public string TypeName
    {
        get { return (string)Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationNotSupportedException.TypeName"]; }
    }

    private void SetTypeName(string value)
    {
        Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationNotSupportedException.TypeName"] = value;
    }
}

/// <summary>
/// Holds the same data as SerializationNotSupportedException but is a separate type, so catch
/// clauses can tell an invalid type apart from an unsupported one.
/// </summary>
[Serializable]
internal class SerializationInvalidTypeException : SerializationBaseException
{
    public SerializationInvalidTypeException(string paramName, string typeName) { SetTypeName(typeName); SetParamName(paramName); }
    public SerializationInvalidTypeException(string message, string paramName, string typeName)
        : base(message) { SetTypeName(typeName); SetParamName(paramName); }
    protected SerializationInvalidTypeException(
        SerializationInfo info,
        StreamingContext context)
        : base(info, context)
    {
    }

    public string ParamName
    {
        get { return (string)Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationInvalidTypeException.ParamName"]; }
    }

    private void SetParamName(string value)
    {
        Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationInvalidTypeException.ParamName"] = value;
    }

    public string TypeName
    {
        get { return (string)Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationInvalidTypeException.TypeName"]; }
    }

    private void SetTypeName(string value)
    {
        Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationInvalidTypeException.TypeName"] = value;
    }
}

/// <summary>
/// Adds a version to the parameter and type names.
/// </summary>
[Serializable]
internal class SerializationInvalidVersionException : SerializationBaseException
{
    public SerializationInvalidVersionException(
        string paramName, string typeName, string version) { SetTypeName(typeName); SetParamName(paramName); SetVersion(version); }
    public SerializationInvalidVersionException(
        string message, string paramName, string typeName, string version)
        : base(message) { SetTypeName(typeName); SetParamName(paramName); SetVersion(version); }
    public SerializationInvalidVersionException(string message, string paramName, string typeName, string version, Exception innerException)
        : base(message, innerException) { SetTypeName(typeName); SetParamName(paramName); SetVersion(version); }
    protected SerializationInvalidVersionException(
        SerializationInfo info,
        StreamingContext context)
        : base(info, context)
    {
    }

    public string Version
    {
        // The version is stored as the string given, without parsing, so any text or null reads
        // back unchanged.
        get { return (string)Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationInvalidVersionException.Version"]; }
    }

    private void SetVersion(string value)
    {
        Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationInvalidVersionException.Version"] = value;
    }

    public string ParamName
    {
        get { return (string)Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationInvalidVersionException.ParamName"]; }
    }

    private void SetParamName(string value)
    {
        Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationInvalidVersionException.ParamName"] = value;
    }

    public string TypeName
    {
        get { return (string)Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationInvalidVersionException.TypeName"]; }
    }

    private void SetTypeName(string value)
    {
        Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationInvalidVersionException.TypeName"] = value;
    }
}

/// <summary>
/// Names a parameter and the file it was expected in; unlike the conversion exception, the
/// constructors take the file name first.
/// </summary>
[Serializable]
internal class SerializationParameterMissingException : SerializationBaseException
{
    public SerializationParameterMissingException(string fileName, string parameter)
    { SetFileName(fileName); SetParameterName(parameter); }
    public SerializationParameterMissingException(string message, string fileName, string parameter)
        : base(message) { SetFileName(fileName); SetParameterName(parameter); }
    protected SerializationParameterMissingException(
        SerializationInfo info,
        StreamingContext context)
        : base(info, context)
    {
    }

    public string ParamName
    {
        get { return (string)Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationParameterMissingException.ParamName"]; }
    }

    private void SetParameterName(string value)
    {
        Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationParameterMissingException.ParamName"] = value;
    }

    public string FileName
    {
        get { return (string)Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationParameterMissingException.FileName"]; }
    }

    private void SetFileName(string value)
    {
        Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationParameterMissingException.FileName"] = value;
    }
}

/// <summary>
/// Has the same constructor shape and properties as SerializationParameterMissingException but is a
/// separate type, so catch clauses can tell the two apart.
/// </summary>
[Serializable]
internal class SerializationParameterAbsentException : SerializationBaseException
{
     public SerializationParameterAbsentException(string fileName, string parameter) { SetFileName(fileName); SetParameterName(parameter); }
     public SerializationParameterAbsentException(string message, string fileName, string parameter)
         : base(message) { SetFileName(fileName); SetParameterName(parameter); }
     protected SerializationParameterAbsentException(
         SerializationInfo info,
         StreamingContext context)
         : base(info, context)
     {
     }

     public string ParamName
     {
         get { return (string) Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationParameterMissingException.ParamName"]; }
     }

     private void SetParameterName(string value)
     {
        Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationParameterMissingException.ParamName"] = value;
     }

     public string FileName
     {
         get { return (string) Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationParameterMissingException.FileName"]; }
     }

     private void SetFileName(string value)
     {
        Data["ZalriLio.Shared.Utils.IO.Serialization.SerializationParameterMissingException.FileName"] = value;
     }
}
