/// <summary>
/// Indexed comparer that tests two integers and looks up an integer by index.
/// </summary>
internal interface IValueComparer : IIndexed
{
    bool Compare(int first, int second);

    int Lookup(int index);
}
