/// <summary>
/// Looks up an LA value from a string name through Find.
/// </summary>
internal interface ILookup
{
    LA Find(string name);
}
