/// <summary>
/// Resolves a string name to an IRepeatRule through Resolve.
/// </summary>
internal interface IResolver
{
    IRepeatRule Resolve(string name);
}
