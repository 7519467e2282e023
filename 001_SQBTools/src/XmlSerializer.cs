/*
 * Writes object graphs as XML through an XmlTextWriter and reads them back through an
 * XPathNavigator over an in-memory XPathDocument. Objects implementing IDataSource drive both
 * directions. SerializeRootObject opens the writer and passes this serializer to the root's
 * Serialize, which calls back into the Write overloads. DeserializeRootObject loads the document,
 * creates the root type and calls its Deserialize, which calls the Read overloads. Type names in
 * the type attribute go first through the serializing handlers and then through the ITypeBinder.
 * The current writer, navigator and file name are instance state, so one instance handles one
 * document at a time, and Write or Read calls only work inside the matching root call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;

/// <summary>
/// Handles serialization and deserialization of objects to XML files or text writers.
/// </summary>
internal class XmlSerializer : DataFormatter {
  /// <summary>
  /// Maps type-attribute text to CLR types and back. GetType and Resolve consult it only when no
  /// serializing handler has marked the request as handled.
  /// </summary>
  private readonly ITypeBinder binder;
  /// <summary>
  /// Set by each SerializeRootObject call and used by every Write overload, so calling a Write
  /// overload before any root serialization dereferences null.
  /// </summary>
  private XmlTextWriter currentXmlWriter;
  private XPathDocument currentXPathDocument;
  /// <summary>
  /// The node that the Read methods select relative to. Nested reads replace it with the selected
  /// child and restore the saved reference in a finally block, so after any Read call the caller is
  /// back on its own element.
  /// </summary>
  private XPathNavigator currentXPathNavigator;
  /// <summary>
  /// Culture that ReadDateTime tries first. It defaults to the invariant culture, which is also how
  /// Write(string, DateTime) formats dates.
  /// </summary>
  private CultureInfo ClonedCulture = CultureInfo.InvariantCulture;
  /// <summary>
  /// Set only while reading from a file path. It is the file name reported in thrown serialization
  /// exceptions and is null otherwise.
  /// </summary>
  private string currentFilename;
  /// <summary>
  /// Multicast handlers that get the first chance to map a name to a type or a type to a name. They
  /// are changed only through the synchronized Add/Remove methods.
  /// </summary>
  private SerializingHandler serializing;

  /// <summary>
  /// Uses a fresh TypeNameRegistry, so the names registered by the constructor belong to this
  /// serializer alone.
  /// </summary>
  public XmlSerializer() : this(new TypeNameRegistry()) { }

  /// <summary>
  /// Registers fourteen short names for primitive and common value types. For example, an int item
  /// written by SerializeObjectByElement gets type="int" and is read back through GetType("int").
  /// The result of each AddType call is ignored.
  /// </summary>
  public XmlSerializer(ITypeBinder binder) {
    this.binder = binder;
    binder.AddType("string", typeof(string));
    binder.AddType("bool", typeof(bool));
    binder.AddType("float", typeof(float));
    binder.AddType("double", typeof(Double));
    binder.AddType("DateTime", typeof(DateTime));
    binder.AddType("Byte", typeof(byte));
    binder.AddType("Char", typeof(char));
    binder.AddType("Guid", typeof(Guid));
    binder.AddType("UInt16", typeof(UInt16));
    binder.AddType("UInt32", typeof(UInt32));
    binder.AddType("UInt64", typeof(UInt64));
    binder.AddType("Int16", typeof(Int16));
    binder.AddType("int", typeof(int));
    binder.AddType("Int64", typeof(Int64));
  }

  /// <summary>
  /// Synchronized locks on this instance, so adding and removing handlers are serialized against
  /// each other. GetType and Resolve read the field without that lock.
  /// </summary>
  [MethodImpl(MethodImplOptions.Synchronized)]
  public void AddSerializing(SerializingHandler handler) {
    serializing += handler;
  }

  [MethodImpl(MethodImplOptions.Synchronized)]
  public void RemoveSerializing(SerializingHandler handler) {
    serializing -= handler;
  }

  /// <summary>
  /// Gets the culture that is tried first when reading dates.
  /// </summary>
  public CultureInfo GetCulture() {
    return ClonedCulture;
  }

  /// <summary>
  /// Sets the culture that is tried first when reading dates.
  /// </summary>
  public void SetCulture(CultureInfo value) {
    ClonedCulture = value;
  }

  /// <summary>
  /// Returns an empty string for null or empty input without calling DesStringCipher, so
  /// WriteEncrypted with null writes an empty element that still carries encrypted="1".
  /// </summary>
  private static string Obfuscate(string value) {
    var result = string.Empty;
    if (value != null && value != string.Empty) {
      result = DesStringCipher.Encrypt(value);
    }
    return result;
  }

  private static string UnObfuscate(string value) {
    var result = "";
    if (value != null && value != string.Empty) {
      result = DesStringCipher.Decrypt(value);
    }
    return result;
  }

  /// <summary>
  /// Registers an extra name with the binder and returns the binder's own result.
  /// </summary>
  public bool AddType(string name, Type type) { return binder.AddType(name, type); }

  /// <summary>
  /// Raises serializing with a name-bearing TypeNameEventArgs. If no handler sets IsHandled, the
  /// binder resolves the name. The result can be null, and every reader that calls this throws an
  /// invalid-type exception in that case.
  /// </summary>
  private Type GetType(string name) {
    var nameArgs = new TypeNameEventArgs(name);
    if (serializing != null) serializing(this, nameArgs);

    if (!nameArgs.IsHandled) nameArgs.Type = binder.ResolveName(name);
    return nameArgs.Type;
  }

  /// <summary>
  /// Reverse lookup used when writing: handlers first, then binder.ResolveType. Callers treat a
  /// null result differently. Write(name, Type, ...) throws, SerializeObjectByElement also rejects
  /// an empty name, and the collection Write overloads write whatever comes back.
  /// </summary>
  private string Resolve(Type type) {
    var typeArgs = new TypeNameEventArgs(type);
    if (serializing != null) serializing(this, typeArgs);

    if (!typeArgs.IsHandled) typeArgs.Name = binder.ResolveType(type);
    return typeArgs.Name;
  }


  /// <summary>
  /// The file is written as UTF-16 (Encoding.Unicode) with a standalone declaration, then a comment
  /// naming the entry assembly, then the root element. The type is resolved before the file is
  /// created, so a null root throws on root.GetType() before any file exists.
  /// </summary>
  public void SerializeRootObject(string fileName, string name, object root, int versionId) {
    var type = Resolve(root.GetType());
    XmlTextWriter writer;
    currentXmlWriter = writer = new XmlTextWriter(fileName, System.Text.Encoding.Unicode);
    using (writer) {
      currentXmlWriter.WriteStartDocument(true);
      SerializeComment();
      DoSerialization(name, root, type, versionId);
      currentXmlWriter.WriteEndDocument();
      currentXmlWriter.Close();
    }
  }

  /// <summary>
  /// Same sequence as the file overload, but over a caller-supplied TextWriter, and with no
  /// explicit Close before the using block disposes the XmlTextWriter.
  /// </summary>
  public void SerializeRootObject(TextWriter writer, string name, object root, int versionId) {
    var type = Resolve(root.GetType());
    XmlTextWriter xmlWriter;
    currentXmlWriter = xmlWriter = new XmlTextWriter(writer);
    using (xmlWriter) {
      currentXmlWriter.WriteStartDocument(true);
      SerializeComment();
      DoSerialization(name, root, type, versionId);
      currentXmlWriter.WriteEndDocument();
    }
  }

  /// <summary>
  /// Builds the comment from the entry assembly's title and product attributes, each on its own
  /// line, followed by its version. When there is no entry assembly, an empty comment is still
  /// written.
  /// </summary>
  private void SerializeComment() {
    var sb = new System.Text.StringBuilder();
    //get the assembly info for the main application
    Assembly entryAssembly = Assembly.GetEntryAssembly();
    if (entryAssembly != null) {
      var attributes = entryAssembly.GetCustomAttributes(true);
      foreach (var attribute in attributes) {
        var titleAttr = attribute as AssemblyTitleAttribute;
        var productAttr = attribute as AssemblyProductAttribute;
        if (titleAttr != null) {
          sb.Append(Environment.NewLine);
          sb.Append(titleAttr.Title);
        } else if (productAttr != null) {
          sb.Append(Environment.NewLine);
          sb.Append(productAttr.Product);
        }
      }
      sb.Append(Environment.NewLine);
      sb.Append("Version:");
      sb.Append(entryAssembly.GetName().Version);
    }

    currentXmlWriter.WriteComment(sb.ToString());
  }

  /// <summary>
  /// Writes the element with version and type attributes, then lets the IDataSource write its own
  /// children inside it. A null root is recorded as isNull="1" rather than left out;
  /// ReadObjectInternal and Read check for this. A non-null object that is not IDataSource throws
  /// after the start element and its attributes have already been written.
  /// </summary>
  private void DoSerialization(string name, object root, string type, int versionId) {
    currentXmlWriter.WriteStartElement(name);
    currentXmlWriter.WriteAttributeString(null, "version", null, versionId.ToString());
    currentXmlWriter.WriteAttributeString(null, "type", null, type);
    if (root != null) {
      var obj = root as IDataSource;
      if (obj != null) {
        obj.Serialize(this);
      } else {
        throw new SerializationNotSupportedException(string.Format("Type {0} does not support Serialization", type), name,
                                                     type);
      }
    } else {
      currentXmlWriter.WriteAttributeString(null, "isNull", null, "1");
    }
    currentXmlWriter.WriteEndElement();
  }

  /// <summary>
  /// Lets the caller write nested content through a delegate, with no type attribute. Read(string,
  /// DeserializeAction) is the counterpart: it parses the version attribute and skips the callback
  /// when isNull is "1".
  /// </summary>
  public void Write(string name, SerializeAction objectRef, int versionId) {
    currentXmlWriter.WriteStartElement(name);
    currentXmlWriter.WriteAttributeString(null, "version", null, versionId.ToString());
    if (objectRef != null) {
      objectRef(this);
    } else {
      currentXmlWriter.WriteAttributeString(null, "isNull", null, "1");
    }
    currentXmlWriter.WriteEndElement();
  }

  /// <summary>
  /// Used both by callers and by SerializeObjectByElement for nested IDataSource items. The type
  /// name must resolve, or nothing is written.
  /// </summary>
  public void Write(string name, Type type, object obj, int versionId) {
    var typeName = Resolve(type);
    if (typeName != null) {
      DoSerialization(name, obj, typeName, versionId);
    } else {
      throw new SerializationInvalidTypeException(string.Format("Non-Serializable type {0}", type), name,
                                                  type.ToString());
    }
  }

  public void WriteEncrypted(string name, string value) {
    currentXmlWriter.WriteStartElement(name);
    currentXmlWriter.WriteAttributeString(null, "encrypted", null, "1");
    currentXmlWriter.WriteString(Obfuscate(value));
    currentXmlWriter.WriteEndElement();
  }

  /// <summary>
  /// Base for the scalar overloads below: a plain element with text and no attributes. A null value
  /// writes an empty element, which the typed Read methods treat as absent.
  /// </summary>
  public void Write(string name, string value) {
    currentXmlWriter.WriteStartElement(name);
    currentXmlWriter.WriteString(value);
    currentXmlWriter.WriteEndElement();
  }

  /// <summary>
  /// Formats with the invariant culture; for example, 5 March 2020 at 14:30 becomes "03/05/2020
  /// 14:30:00". ReadDateTime tries ClonedCulture first, which is also invariant by default.
  /// </summary>
  public void Write(string name, DateTime value) {
    Write(name, value.ToString(CultureInfo.InvariantCulture));
  }

  /// <summary>
  /// bool.ToString gives "True" or "False", and bool.Parse in ReadBool accepts these regardless of
  /// case.
  /// </summary>
  public void Write(string name, bool value) {
    Write(name, value.ToString());
  }

  public void Write(string name, Uri value) {
    Write(name, value.ToString());
  }

  public void Write(string name, int value) {
    Write(name, value.ToString());
  }

  public void Write(string name, long value) {
    Write(name, value.ToString());
  }

  /// <summary>
  /// Writes an item that is not an IDataSource as text with its resolved type name, so
  /// ReadObjectInternal can rebuild it through the type's TypeConverter.
  /// </summary>
  private void WriteObject(string name, string type, string value) {
    currentXmlWriter.WriteStartElement(name);
    currentXmlWriter.WriteAttributeString(null, "type", null, type);
    currentXmlWriter.WriteString(value);
    currentXmlWriter.WriteEndElement();
  }

  /// <summary>
  /// Generic collections are tagged version 2 and the non-generic overloads version 1.
  /// ReadList&lt;T&gt; and ReadDictionary&lt;TKey,TValue&gt; fill only from version 2, and the
  /// obsolete readers only from version 1, so reading with the wrong kind returns an empty
  /// collection.
  /// </summary>
  public void Write<T>(string name, IList<T> list) {
    currentXmlWriter.WriteStartElement(name);
    var type = list.GetType();
    var typename = Resolve(type);
    currentXmlWriter.WriteAttributeString(null, "type", null, typename);
    currentXmlWriter.WriteAttributeString(null, "version", null, "2");
    foreach (var item in list) {
      // Each item becomes a value child. Null items write nothing, so [a, null, b] reads back as
      // two items.
      SerializeObjectByElement("value", item, name);
    }
    currentXmlWriter.WriteEndElement();
  }

  public void Write<TKey, TValue>(string name, IDictionary<TKey, TValue> dictionary) {
    currentXmlWriter.WriteStartElement(name);
    var type = dictionary.GetType();
    var typename = Resolve(type);
    currentXmlWriter.WriteAttributeString(null, "type", null, typename);
    currentXmlWriter.WriteAttributeString(null, "version", null, "2");
    // Each pair becomes an element node holding key and value children, which is the shape
    // ReadDictionary<TKey,TValue> walks with ReadObject.
    foreach (var item in dictionary) {
      currentXmlWriter.WriteStartElement("element");
      SerializeObjectByElement("key", item.Key, name);
      // A null value writes no value child, so on reading, ReadObject returns null for that pair.
      SerializeObjectByElement("value", item.Value, name);
      currentXmlWriter.WriteEndElement();
    }
    currentXmlWriter.WriteEndElement();
  }

  public void Write(string name, IList list) {
    currentXmlWriter.WriteStartElement(name);
    var type = list.GetType();
    var typename = Resolve(type);
    currentXmlWriter.WriteAttributeString(null, "type", null, typename);
    currentXmlWriter.WriteAttributeString(null, "version", null, "1");
    foreach (var item in list) {
      SerializeObjectByElement("value", item, name);
    }
    currentXmlWriter.WriteEndElement();
  }

  public void Write(string name, IDictionary dictionary) {
    currentXmlWriter.WriteStartElement(name);
    var type = dictionary.GetType();
    var typename = Resolve(type);
    currentXmlWriter.WriteAttributeString(null, "type", null, typename);
    currentXmlWriter.WriteAttributeString(null, "version", null, "1");
    // Iterates the keys and looks each value up by key, producing the same element/key/value shape
    // as the generic overload but tagged version 1.
    foreach (var key in dictionary.Keys) {
      currentXmlWriter.WriteStartElement("element");
      SerializeObjectByElement("key", key, name);
      SerializeObjectByElement("value", dictionary[key], name);
      currentXmlWriter.WriteEndElement();
    }
    currentXmlWriter.WriteEndElement();
  }

  /// <summary>
  /// Chooses the element shape from the runtime type. IDataSource objects get a nested element
  /// carrying their own Version, written through Write. Other objects get a typed text element from
  /// ToString. A null object is skipped without writing any element.
  /// </summary>
  private void SerializeObjectByElement(string name, object obj, string parentName) {
    if (obj != null) {
      Type type = obj.GetType();
      var str = Resolve(type);
      if (str == null || str == String.Empty) {
        throw new SerializationNotSupportedException(string.Format("Type {0} does not support Serialization", str), parentName,
                                                     str);
      }

      var s = obj as IDataSource;
      if (s != null) {
        Write(name, type, obj, s.Version);
      } else {
        WriteObject(name, str, obj.ToString());
      }
    }
  }

  /// <summary>
  /// Reads from a TextReader with DTD processing prohibited and no XmlResolver. currentFilename is
  /// not set, so exceptions raised during this read carry a null file name.
  /// </summary>
  public object DeserializeRootObject(TextReader reader, string name, string typeName) {
    using (var xmlReader = new XmlTextReader(reader) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }) {
      return DeserializeFromReader(xmlReader, name, typeName);
    }
  }

  /// <summary>
  /// currentFilename is cleared in finally, so it is set only for the length of this read,
  /// including every nested Read call made by the root's Deserialize.
  /// </summary>
  public object DeserializeRootObject(string fileName, string name, string typeName) {
    using (XmlReader xmlReader = new XmlTextReader(fileName) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }) {
      currentFilename = fileName;
      try {
        return DeserializeFromReader(xmlReader, name, typeName);
      }
      finally {
        currentFilename = null;
      }
    }
  }
 
  /// <summary>
  /// Resolves the expected type before reading, loads the whole input into an XPathDocument, and
  /// leaves currentXPathNavigator on the first element so the root's Deserialize can select its
  /// children by name. The root element name must equal name, and its type attribute must equal
  /// typeName as text. For example, typeName "Settings" fails on a file whose type is "MySettings",
  /// even if both names resolve to the same class.
  /// </summary>
  private object DeserializeFromReader(XmlReader xmlReader, string name, string typeName) {
    //get the type from the default name binder.
    var type = GetType(typeName);
    if (type == null) {
      throw new SerializationInvalidTypeException(string.Format("Non-existant Type {0}", typeName), name, typeName);
    }
    //Create a document from the xmlReader
    currentXPathDocument = new XPathDocument(xmlReader);
    currentXPathNavigator = currentXPathDocument.CreateNavigator();
    // Moves from the document root to its first child, which for files written here is the version
    // comment. The loop then steps over siblings until it finds an element, stopping at the last
    // sibling if there is none.
    currentXPathNavigator.MoveToFirstChild();
    //Find the first element.
    while (currentXPathNavigator.NodeType != XPathNodeType.Element) {
      if (!currentXPathNavigator.MoveToNext()) break;
    }
    IDataSource obj;
    if (currentXPathNavigator.LocalName == name) {
      var versionString = currentXPathNavigator.GetAttribute("version", "");
      var typeString = currentXPathNavigator.GetAttribute("type", "");
      if (versionString != null) {
        int version;
        if (typeString == typeName) {
          //create the new object from the type.
          obj = Activator.CreateInstance(type) as IDataSource;
          if (obj != null) {
            try {
              version = int.Parse(versionString);
            } catch (Exception e) {
              throw new SerializationParameterConversionException(string.Format("Failed to convert version {0} to int {1}.", name, versionString), currentFilename, name, e);
            }
            // The object decides whether it understands the stored version; a false result becomes
            // an invalid-version exception.
            if (!obj.Deserialize(version, this)) {
              throw new SerializationInvalidVersionException(
                string.Format("Invalid version for Type {0}", type), name, type.ToString(),
                versionString);
            }
          } else {
            throw new SerializationNotSupportedException(string.Format("Type {0} does not support Serialization", typeName),
                                                         name, typeName);
          }
        } else {
            throw new SerializationInvalidFileTypeException(string.Format("Invalid file {0}", currentFilename), currentFilename, typeName);
        }
      } else {
        throw new SerializationInvalidFileException(string.Format("Invalid file {0}. No version.", currentFilename), currentFilename, null);
      }
    } else {
      throw new SerializationInvalidFileException(string.Format("Invalid file {0}", currentFilename), currentFilename, null);
    }
    xmlReader.Close();
    return obj;
  }

  public long ReadInt64(string name) {
    return ReadInt64(name, false);
  }

  /// <summary>
  /// A missing element throws from ReadString unless optional. A present but empty element throws
  /// an absent exception unless optional. Both optional cases return 0. Text is parsed with the
  /// current culture, so "12a" raises a conversion exception that wraps the FormatException.
  /// </summary>
  public long ReadInt64(string name, bool isOptional) {
    long value = 0;
    string stringResult = ReadString(name, isOptional);
    if (!string.IsNullOrEmpty(stringResult)) {
      try {
        value = long.Parse(stringResult);
      } catch (Exception e) {
        throw new SerializationParameterConversionException(string.Format("Failed to convert Parameter {0} to int {1}.", name, stringResult), currentFilename, name, e);
      }
    }
    else if (!isOptional) {
      throw new SerializationParameterAbsentException(string.Format("Parameter {0} is empty.", name), currentFilename, name);
    }
    return value;
  }

  public int ReadInt(string name) {
    return ReadInt(name, false);
  }

  /// <summary>
  /// Same rules as ReadInt64, but parsed as int, so a value above 2147483647 raises a conversion
  /// exception that wraps the OverflowException.
  /// </summary>
  public int ReadInt(string name, bool isOptional) {
    var result = 0;
    var stringResult = ReadString(name, isOptional);
    if (!string.IsNullOrEmpty(stringResult)) {
      try {
        result = int.Parse(stringResult);
      }
      catch (Exception e) {
        throw new SerializationParameterConversionException(string.Format("Failed to convert Parameter {0} to int {1}.", name, stringResult), currentFilename, name, e);
      }
    }
    else if (!isOptional) {
      throw new SerializationParameterAbsentException(string.Format("Parameter {0} is empty.", name), currentFilename, name);
    }
    return result;
  }

  public bool ReadBool(string name) {
    return ReadBool(name, false);
  }

  /// <summary>
  /// An optional value that is empty or missing reads as false. Any text other than true or false,
  /// in any case, throws a conversion exception.
  /// </summary>
  public bool ReadBool(string name, bool isOptional) {
    var result = false;
    var stringResult = ReadString(name, isOptional);
    if (!string.IsNullOrEmpty(stringResult)) {
      try {
        result = bool.Parse(stringResult);
      }
      catch (Exception e) {
        throw new SerializationParameterConversionException(string.Format("Failed to convert Parameter {0} to bool {1}.", name, stringResult), currentFilename, name, e);
      }
    }
    else if (!isOptional) {
      throw new SerializationParameterAbsentException(string.Format("Parameter {0} is empty.", name), currentFilename, name);
    }
    return result;
  }

  public DateTime ReadDateTime(string name) {
    return ReadDateTime(name, false);
  }

  /// <summary>
  /// Parse order is TryParse with ClonedCulture, then Parse with ClonedCulture, then the invariant
  /// culture, then the current culture. Only the last failure escapes, and it is wrapped. An
  /// optional value that is absent returns DateTime.Now rather than a default date.
  /// </summary>
  public DateTime ReadDateTime(string name, bool isOptional) {
    var result = DateTime.Now;
    var stringResult = ReadString(name, isOptional);
    if (!string.IsNullOrEmpty(stringResult)) {
      try {
        //we log culture specific format strings so we will attempt to parse in the CurrentCuture first
        //if that fails we will try InvariantCulture
        if (!DateTime.TryParse(stringResult, ClonedCulture, DateTimeStyles.None, out result)) {
          // This Parse uses the same culture and the default style as the TryParse that just
          // failed, so it fails for the same input and passes control on to the invariant attempt.
          try {
            result = DateTime.Parse(stringResult, ClonedCulture);
          } catch (FormatException) {
            try {
              result = DateTime.Parse(stringResult, CultureInfo.InvariantCulture);
            } catch (FormatException) {
              // DateTime.Parse with no provider uses the current culture. For example,
              // "13/02/2020" fails invariant parsing but succeeds here under a day-first culture.
              result = DateTime.Parse(stringResult);
            }
          }
        }
      } catch (Exception e) {
        throw new SerializationParameterConversionException(string.Format("Failed to convert Parameter {0} to Date {1}.", name, stringResult), currentFilename, name, e);
      }
    } else if (!isOptional) {
      throw new SerializationParameterAbsentException(string.Format("Parameter {0} is empty.", name), currentFilename, name);
    }
    return result;
  }

  public string ReadString(string name) {
    return ReadString(name, false);
  }

  public string ReadString(string name, bool isOptional) {
    var result = "";
    var nodes = currentXPathNavigator.Select(name);
    if (nodes.Count == 1) {
      nodes.MoveNext();
      var node = nodes.Current;
      if (node.GetAttribute("encrypted", "") == "1") {
        result = UnObfuscate(node.Value);
      } else {
        result = node.Value;
      }
    } else if (!isOptional) {
      throw new SerializationParameterMissingException(string.Format("Failed to find parameter {0}.", name), currentFilename, name);
    }
    return result;
  }

  /// <summary>
  /// Always required: a missing element throws from ReadString, and an empty element throws an
  /// absent exception rather than returning null.
  /// </summary>
  public Uri ReadUri(string name) {
    Uri uri = null;
    var stringResult = ReadString(name);
    if (!string.IsNullOrEmpty(stringResult)) {
      try {
        uri = new Uri(stringResult);
      }
      catch (Exception e) {
        throw new SerializationParameterConversionException(string.Format("Failed to convert Parameter {0} to uri {1}.", name, stringResult), currentFilename, name, e);
      }
    }
    else {
      throw new SerializationParameterAbsentException(string.Format("Parameter {0} is empty.", name), currentFilename, name);
    }
    return uri;
  }

  /// <summary>
  /// Unlike the scalar readers, this overload treats the element as optional and returns null when
  /// it is missing.
  /// </summary>
  public object ReadObject(string name) {
    return ReadObject(name, true);
  }

  /// <summary>
  /// Moves the navigator to the single matching element for ReadObjectInternal and restores it
  /// afterwards, even when reading throws.
  /// </summary>
  public object ReadObject(string name, bool isOptional) {
    object result = null;
    var saveCurrentNode = currentXPathNavigator;
    try {
      var nodes = currentXPathNavigator.Select(name);
      if ( nodes.Count == 1) {
        nodes.MoveNext();
        currentXPathNavigator = nodes.Current;
        result = ReadObjectInternal(name);
      } else if(!isOptional){
        throw new SerializationParameterMissingException(string.Format("Failed to find parameter {0}.", name), currentFilename, name);
      }
    } finally {
      currentXPathNavigator = saveCurrentNode;
    }
    return result;
  }

  /// <summary>
  /// A missing element, or one marked isNull="1", leaves the callback uncalled without error.
  /// Otherwise the version attribute must parse as an int and the callback must return true.
  /// </summary>
  public void Read(string name, DeserializeAction objectRef) {
    var saveCurrentNode = currentXPathNavigator;
    try {
      var nodes = currentXPathNavigator.Select(name);
      if (nodes.Count == 1) {
        nodes.MoveNext();
        currentXPathNavigator = nodes.Current;
        string versionString = currentXPathNavigator.GetAttribute("version", "");
        string isNull = currentXPathNavigator.GetAttribute("isNull", "");
        if (isNull != "1") {
          int result;
          try {
            result = int.Parse(versionString);
          } catch (Exception e) {
            throw new SerializationInvalidVersionException(
              string.Format("Invalid version string {0} for Type {1}", versionString, name), name, name, versionString,
              e);
          }

          if (!objectRef(result, this)) {
            throw new SerializationInvalidVersionException(string.Format("Invalid version for Type {0}", name),
                                                           name, name, versionString);
          }
        }
      }
    } finally {
      currentXPathNavigator = saveCurrentNode;
    }
  }

  /// <summary>
  /// Reads the element under the current navigator, and isNull="1" gives null. "string" is taken
  /// straight from the text, since Activator cannot create a string with no arguments. Other types
  /// are created with their parameterless constructor, then either filled through
  /// IDataSource.Deserialize or replaced by their TypeConverter's conversion of the text. For
  /// example, type="int" with text 42 becomes a boxed 42.
  /// </summary>
  private object ReadObjectInternal(string name) {
    object result = null;
    var versionString = currentXPathNavigator.GetAttribute("version", "");
    var typeString = currentXPathNavigator.GetAttribute("type", "");
    var isNull = currentXPathNavigator.GetAttribute("isNull", "");
    if (isNull != "1") {
      var elementType = GetType(typeString);
      if (elementType != null) {
        if (typeString == "string") {
          result = currentXPathNavigator.Value;
        } else {
          result = Activator.CreateInstance(elementType);
          var obj = result as IDataSource;
          if (obj != null) {
            int version;
            try {
              version = int.Parse(versionString);
            } catch (Exception e) {
              throw new SerializationInvalidVersionException(
                  string.Format("Invalid version string {0} for Type {1}", versionString,
                                elementType), name, elementType.ToString(), versionString, e);
            }

            if (!obj.Deserialize(version, this)) {
              throw new SerializationInvalidVersionException(string.Format("Invalid version for Type {0}", elementType),
                                                             name, elementType.ToString(), versionString);
            }
          } else
          {
            var stringResult = currentXPathNavigator.Value;
            var converter = TypeDescriptor.GetConverter(result);
            if (converter.CanConvertFrom(typeof (string)))
            {
              result = converter.ConvertFrom(stringResult);
            }
            else
            {
              throw new SerializationInvalidTypeException(string.Format("Non-existant Type {0}", typeString), name, typeString);
            }
          }
        }
      } else {
        throw new SerializationInvalidTypeException(string.Format("Non-existant Type {0}", typeString), name, typeString);
      }
    }
    return result;
  }

  /// <summary>
  /// When the element is absent, this returns null rather than throwing. The list type comes from
  /// the type attribute, not from T, and must implement IList&lt;T&gt;. Items are read only when
  /// version is "2", one per child, and cast to T, so an item stored as another type throws
  /// InvalidCastException.
  /// </summary>
  public IList<T> ReadList<T>(string name) {
    IList<T> listresult = null;
    var saveCurrentNode = currentXPathNavigator;
    try {
      var nodes = currentXPathNavigator.Select(name);
      if (nodes.Count == 1) {
        nodes.MoveNext();
        currentXPathNavigator = nodes.Current;
        var versionString = currentXPathNavigator.GetAttribute("version", "");
        var typeString = currentXPathNavigator.GetAttribute("type", "");
        var listType = GetType(typeString);
        if (listType != null) {
          listresult = Activator.CreateInstance(listType) as IList<T>;
          if (listresult != null) {
            // MoveToFirstChild also fails for a list with no items, which leaves the new instance
            // empty.
            if (versionString == "2" && currentXPathNavigator.MoveToFirstChild()) {
              do {
                var itemObject = ReadObjectInternal("value");
                if (itemObject != null) {
                  listresult.Add((T)itemObject);
                }
              } while (currentXPathNavigator.MoveToNext());
            }
          } else {
            throw new SerializationNotSupportedException(string.Format("Type {0} does not support Serialization", listType), name,
                                                         listType.ToString());
          }
        } else {
          throw new SerializationInvalidTypeException(string.Format("Non-existant Type {0}", typeString), name, typeString);
        }
      }
    } finally {
      currentXPathNavigator = saveCurrentNode;
    }
    return listresult;
  }

  /// <summary>
  /// Same lookup as ReadList&lt;T&gt;, but each child is an element node. ReadObject selects its
  /// key and value children relative to that node, and pairs with a null key are skipped. A
  /// repeated key makes Add throw.
  /// </summary>
  public IDictionary<TKey, TValue> ReadDictionary<TKey, TValue>(string name) {
    IDictionary<TKey, TValue> listresult = null;
    var saveCurrentNode = currentXPathNavigator;
    try {
      var nodes = currentXPathNavigator.Select(name);
      if (nodes.Count == 1) {
        nodes.MoveNext();
        currentXPathNavigator = nodes.Current;
        var versionString = currentXPathNavigator.GetAttribute("version", "");
        var typeString = currentXPathNavigator.GetAttribute("type", "");
        var listType = GetType(typeString);
        if (listType != null) {
          listresult = Activator.CreateInstance(listType) as IDictionary<TKey, TValue>;
          if (listresult != null) {
            if (versionString == "2" && currentXPathNavigator.MoveToFirstChild()) {
              do {
                var keyObject = ReadObject("key");
                var valueObject = ReadObject("value");
                if (keyObject != null) {
                  listresult.Add((TKey)keyObject, (TValue) valueObject);
                }
              } while (currentXPathNavigator.MoveToNext());
            }
          } else {
            throw new SerializationNotSupportedException(string.Format("Type {0} does not support Serialization", listType), name,
                                                         listType.ToString());
          }
        } else {
          throw new SerializationInvalidTypeException(string.Format("Non-existant Type {0}", typeString), name, typeString);
        }
      }
    } finally {
      currentXPathNavigator = saveCurrentNode;
    }
    return listresult;
  }


  /// <summary>
  /// Non-generic counterpart that reads only version "1" data, as written by Write(string, IList),
  /// adding the objects that ReadObjectInternal returns without any cast.
  /// </summary>
  [Obsolete("Please use the generic version instead")]
  public object ReadList(string name) {
    object listresult = null;
    var saveCurrentNode = currentXPathNavigator;
    try {
      var nodes = currentXPathNavigator.Select(name);
      if (nodes.Count == 1) {
        nodes.MoveNext();
        currentXPathNavigator = nodes.Current;
        var versionString = currentXPathNavigator.GetAttribute("version", "");
        var typeString = currentXPathNavigator.GetAttribute("type", "");
        var listType = GetType(typeString);
        if (listType != null) {
          listresult = Activator.CreateInstance(listType);
          var list = listresult as IList;
          if (list != null) {
            if (versionString == "1" && currentXPathNavigator.MoveToFirstChild()) {
              do {
                var itemObject = ReadObjectInternal("value");
                if (itemObject != null) {
                  list.Add(itemObject);
                }
              } while (currentXPathNavigator.MoveToNext());
            }
          } else {
            throw new SerializationNotSupportedException(string.Format("Type {0} does not support Serialization", listType.ToString()), name,
                                                         listType.ToString());
          }
        } else {
          throw new SerializationInvalidTypeException(string.Format("Non-existant Type {0}", typeString), name, typeString);
        }
      }
    } finally {
      currentXPathNavigator = saveCurrentNode;
    }
    return listresult;
  }

  /// <summary>
  /// Non-generic counterpart of ReadDictionary&lt;TKey,TValue&gt; that reads only version "1" data,
  /// as written by Write(string, IDictionary).
  /// </summary>
  [Obsolete("Please use the generic version instead")]
  public object ReadDictionary(string name) {
    object dictionaryresult = null;
    var saveCurrentNode = currentXPathNavigator;
    try {
      var nodes = currentXPathNavigator.Select(name);
      if (nodes.Count == 1) {
        nodes.MoveNext();
        currentXPathNavigator = nodes.Current;
        var versionString = currentXPathNavigator.GetAttribute("version", "");
        var typeString = currentXPathNavigator.GetAttribute("type", "");
        var dictionaryType = GetType(typeString);
        if (dictionaryType != null) {
          dictionaryresult = Activator.CreateInstance(dictionaryType);
          var dictionary = dictionaryresult as IDictionary;
          if (dictionary != null) {
            if (versionString == "1" && currentXPathNavigator.MoveToFirstChild()) {
              do {
                var keyObject = ReadObject("key");
                var valueObject = ReadObject("value");
                if (keyObject != null) {
                  dictionary.Add(keyObject, valueObject);
                }
              } while (currentXPathNavigator.MoveToNext());
            }
          } else {
            throw new SerializationNotSupportedException(
              string.Format("Type {0} does not support Serialization", dictionaryType.ToString()), name, dictionaryType.ToString());
          }
        } else {
          throw new SerializationInvalidTypeException(string.Format("Non-existant Type {0}", typeString), name, typeString);
        }
      }
    } finally {
      currentXPathNavigator = saveCurrentNode;
    }
    return dictionaryresult;
  }
}
