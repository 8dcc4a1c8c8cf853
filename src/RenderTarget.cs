/// <summary>Something that draws shapes.</summary>
internal abstract class RenderTarget
{
	public abstract void Draw(DrawableBase shape, RenderState state, Dimensions size, RenderOptions transform);
}
