using System.Collections.Generic;

/// <summary>
/// A drawn shape: a rectangle unless its geometry (Resources) holds figures, with an outline
/// (ibd), a fill (State) and text (ibe).
/// </summary>
internal sealed class Wk : DrawableBase
{
	private readonly hk outline;
	private readonly ak body;
	private readonly Geometry geometry = new Geometry();

	public Wk(DocumentModel document, IShapeCommand command)
		: base(document, command)
	{
		outline = new hk(this);
		body = new ak(this);
	}

	public hk ibd() { return outline; }
	public ak ibe() { return body; }
	public new Geometry Resources() { return geometry; }

	public override Category GetElementKind() { return Category.Shape; }

	internal override void Render(RenderTarget target, RenderState renderState, Dimensions size, RenderOptions options)
	{
		ApplyRotationAndFlip(options, size, true, true);
		target.Draw(this, renderState, size, options);
	}

	protected override Document2 CloneElement(bool deep)
	{
		Wk copy = new Wk(Z(), Container().OkFgZ());
		copy.Rotation(Rotation());
		copy.Flip(Flip());
		copy.State(State().tkFgZ(copy));
		return copy;
	}

	/// <summary>The figures of a custom outline.</summary>
	internal sealed class Geometry
	{
		private readonly List<mk> figures = new List<mk>();

		public Geometry hhj() { return this; }
		public IReadOnlyList<mk> Figures() { return figures; }

		/// <summary>Starts a new figure in a box of the given size.</summary>
		public mk Z(Dimensions size)
		{
			mk figure = new mk(size);
			figures.Add(figure);
			return figure;
		}
	}
}
