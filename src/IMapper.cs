/// <summary>
/// Maps integer indices and rewrites a Substitution for an item or a range.
/// </summary>
internal interface IMapper : IIndexed
{
    int Map(int index);

    Substitution MapItem(Substitution substitution, int index);

    Substitution MapRange(Substitution substitution, int index);
}
