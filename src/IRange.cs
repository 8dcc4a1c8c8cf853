/// <summary>
/// Extends yE with integer minimum and maximum bounds.
/// </summary>
internal interface IRange : yE
{
    int GetMinimum();

    int GetMaximum();
}
