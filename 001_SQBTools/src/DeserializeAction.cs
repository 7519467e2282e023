using System;

/// <summary>
/// Reads the content of one element written with the given version; false when the version is not
/// supported.
/// </summary>
internal delegate bool DeserializeAction(int versionId, XmlSerializer serializer);
