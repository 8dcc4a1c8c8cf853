/// <summary>
/// The kind of a value on the PostScript calculator stack. One byte, as the stack layout needs.
/// </summary>
internal enum ValueKind : byte
{
    Number,
    Boolean
}
