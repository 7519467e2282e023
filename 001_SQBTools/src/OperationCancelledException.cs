/*
 * Exception with the four standard constructors and no members of its own; the protected one
 * rebuilds it during deserialization.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal class OperationCancelledException : Exception
{
    public OperationCancelledException() { }
    public OperationCancelledException(string message) : base(message) { }
    public OperationCancelledException(string message, Exception innerException) : base(message, innerException) { }
    protected OperationCancelledException(
      SerializationInfo info,
      StreamingContext context)
        : base(info, context)
    {
    }
}
