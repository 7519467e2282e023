using System;

/// <summary>
/// Writes the content of one element through the serializer.
/// </summary>
internal delegate void SerializeAction(XmlSerializer serializer);
