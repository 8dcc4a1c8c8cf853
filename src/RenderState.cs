/// <summary>The opacity a drawing step works with.</summary>
internal sealed class RenderState
{
	public RenderState(double opacity)
	{
		Opacity = opacity;
	}

	public double Opacity { get; }
}
