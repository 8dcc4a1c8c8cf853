/// <summary>
/// Maps one string value to another through a single Transform method.
/// </summary>
internal interface IStringTransform
{
    string Transform(string value);
}
