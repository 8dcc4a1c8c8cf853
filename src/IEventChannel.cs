/// <summary>
/// Content host that subscribes, unsubscribes, suspends, resumes, enables and disables xS handlers.
/// </summary>
internal interface IEventChannel : IContentHost
{
    void Subscribe(xS handler);

    void Unsubscribe(xS handler);

    void Suspend(xS handler);

    void Resume(xS handler);

    void Enable(xS handler);

    void Disable(xS handler);
}
