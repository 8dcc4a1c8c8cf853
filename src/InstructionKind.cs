/// <summary>
/// The kind of a compiled PostScript calculator instruction. One byte, as the instruction layout needs.
/// </summary>
internal enum InstructionKind : byte
{
    Number,
    Operator,
    If,
    IfElse,
    End
}
