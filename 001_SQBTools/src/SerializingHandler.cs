using System;

/// <summary>
/// Raised before a type name or type is resolved; a handler that sets IsHandled supplies the answer.
/// </summary>
internal delegate void SerializingHandler(object sender, TypeNameEventArgs e);
