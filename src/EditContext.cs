/// <summary>Where an attach operation works and the state it carries along.</summary>
internal sealed class EditContext
{
	private readonly Document2 target;
	private readonly object state;

	public EditContext(Document2 target, object state)
	{
		this.target = target;
		this.state = state;
	}

	public Document2 Target() { return target; }
	public object Z() { return state; }
}
