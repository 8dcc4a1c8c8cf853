/*
 * Runs a request through the abstract ExecuteAsync and calls Dispatch before and after it.
 * Handlers and observers are registered under two different ValidationRule keys.
 */
using System.Threading;
using System.Threading.Tasks;

internal abstract class RequestHandlerBase : HandlerBase, WP, IContentHost
{
	public abstract bool CanHandle(string name);

	protected abstract Task<FontResult> ExecuteAsync(X7 request, CancellationToken cancellationToken);

	public void AddHandler(xS handler)
	{
		AddHandler(ValidationRule.gA, handler, false);
	}

	public void RemoveHandler(xS handler)
	{
		RemoveHandler(ValidationRule.gA, handler, false);
	}

	public void AddObserver(xS handler)
	{
		AddHandler(ValidationRule.nA, handler, false);
	}

	public void RemoveObserver(xS handler)
	{
		RemoveHandler(ValidationRule.nA, handler, false);
	}

	public async Task<FontResult> SendAsync(X7 request, CancellationToken cancellationToken)
	{
		// The first dispatch carries a null result. If ExecuteAsync throws or is cancelled, the
		// second dispatch never happens and the exception reaches the caller.
		Dispatch(new YS(request, null));

		FontResult result = await ExecuteAsync(request, cancellationToken);
		Dispatch(new YS(request, result));

		return result;
	}
}
