/// <summary>
/// Abstract base holding an item array, a count and one flag per counted item, with every flag
/// false at first. Subclasses implement Evaluate and Process over a range given by start and
/// length. ResetFlags clears the first count flags.
/// </summary>
internal abstract class ProcessingState
{
    protected internal gM[] items;

    protected internal int count;

    protected internal bool[] flags;

    protected internal bool isDirty;

    public abstract bool Evaluate(Vz source, WaveletLevel level, int start, int length);

    public abstract void Process(WaveletLevel level, int start, int length);

    public ProcessingState(gM[] items, int count)
    {
        this.items = items;
        this.count = count;
        flags      = new bool[count];
    }

    public virtual gM[] GetItems()
    {
        return items;
    }

    public virtual void ResetFlags()
    {
        for (int i = 0; i < count; i++)
        {
            flags[i] = false;
        }
    }
}
