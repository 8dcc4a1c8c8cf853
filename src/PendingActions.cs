/// <summary>
/// Keeps a duplicate-free list of cC items and runs them through dispatcher. ScheduleFlush posts
/// RunAll via f.Z at most once until RunAll starts, and RunAll then posts each item's Z separately.
/// Items stay registered after running.
/// </summary>
internal sealed class PendingActions
{
    private readonly System.Collections.Generic.List<cC> items;

    private readonly z dispatcher;

    private bool flushScheduled;

    public PendingActions(z dispatcher)
    {
        items = new System.Collections.Generic.List<cC>();
        flushScheduled = false;
        this.dispatcher = dispatcher;
    }

    public System.Collections.Generic.IEnumerable<cC> GetItems()
    {
        return items;
    }

    public void Register(cC item)
    {
        if (!items.Contains(item))
        {
            items.Add(item);
        }
    }

    public void Unregister(cC item)
    {
        if (items.Contains(item))
        {
            items.Remove(item);
        }
    }

    public void ScheduleFlush()
    {
        if (!flushScheduled)
        {
            flushScheduled = true;
            f.Z(dispatcher, RunAll, (CA)1);
        }
    }

    private void RunAll()
    {
        // Iterates a copy so Register and Unregister calls during the pass do not disturb it. The
        // flag is cleared first so that such calls can schedule another flush.
        cC[] snapshot = items.ToArray();
        flushScheduled = false;
        foreach (cC item in snapshot)
        {
            f.Z(dispatcher, item.Z, (CA)2);
        }
    }
}
