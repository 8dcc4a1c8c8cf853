/*
 * Pairs a Task<FontResult> with the CancellationTokenSource that can cancel it, plus a Context and
 * a caller state object, all fixed at construction. Status queries read the task's TaskStatus.
 * Cancel only signals the token source, so the task stops only if its own code observes that
 * token.
 */
using System.Threading;
using System.Threading.Tasks;

sealed class CancellableTask : FieldValue2, ITaskSource<FontResult>, ICancelable
{
    // FIELDS

    private readonly CancellationTokenSource m_cts;
    private readonly Task<FontResult> m_ts;
    private readonly Context m_ad;
    private readonly object m_obj;

    // CONSTRUCTORS

    public CancellableTask(
        Task<FontResult> task,
        CancellationTokenSource cts,
        Context ad,
        object obj)
    {
        m_ts = task;
        m_cts = cts;
        m_ad = ad;
        m_obj = obj;
    }

    // PROPERTIES

    public object State
        => m_obj;

    public Context Context
        => m_ad;

    public Task<FontResult> Task
        => m_ts;

    public bool IsRunning
        => m_ts.Status == TaskStatus.Running;

    /// <summary>
    /// Faulted and canceled tasks count as completed. A task still waiting to run is neither
    /// running nor completed, so both properties can be false at once.
    /// </summary>
    public bool IsCompleted
        => m_ts.Status == TaskStatus.Faulted ||
            m_ts.Status == TaskStatus.RanToCompletion ||
            m_ts.Status == TaskStatus.Canceled;

    // METHODS

    public void Cancel()
        => m_cts.Cancel();
}
