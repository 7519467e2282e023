/// <summary>
/// One scalar type's default length, precision and scale, filled in from sysscalartypes rows.
/// </summary>
internal class DefaultTypeInfo {
    public int Length;

    public byte Precision;

    public byte Scale;
}
