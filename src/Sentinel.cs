/// <summary>
/// Holds one static readonly int, Value, never assigned here, so it stays 0.
/// </summary>
internal struct Sentinel
{
    public static readonly int Value;
}
