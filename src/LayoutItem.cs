/*
 * A layout node for one element. ComputePlacement builds the node's rectangle from the first
 * qualifying sibling and from the element's kind, then returns an xQ value that tells whether the
 * result passes jop()'s bound. WriteLayout passes a rectangle built from the node's current bounds
 * to the render target.
 */
using System.Linq;
using System.Runtime.CompilerServices;

internal sealed class LayoutItem : bQ
{
	private ElementFormatBase element;

	public LayoutItem(GroupNode parent, ParagraphFormat format, ElementFormatBase element, byte level)
		: base(parent, format, level, default(cQ))
	{
		this.element = element;
	}

	[SpecialName]
	public override Document2 LayoutContent()
	{
		return element.GetParent();
	}

	public override xQ ComputePlacement(ExportSettings settings)
	{
		double num = 0.0;
		// num starts from the first node in C(false) that isn't a pQ and passes uQFgZ; when there
		// is none, it starts from this node's own iio().U value.
		bQ sibling = (bQ)this.C(false).FirstOrDefault((LayoutNode node) => !(node is pQ) && ((LayoutNode)(node as bQ)).uQFgZ());
		if (sibling != null)
		{
			Rectangle bounds = ((LayoutNode)sibling).Z();
			num = bounds.u();
			// When this node and the sibling differ in iio().U or in b(), both nodes' iio().U
			// values are added on top of the sibling's bounds.
			if (iio().U != sibling.iio().U || sibling.b() != b())
			{
				num += sibling.iio().U.Value.u() + iio().U.Value.u();
			}
		}
		else
		{
			num = iio().U.Value.u();
		}
		// An ItemSelector's width is its widest item as measured by jkm plus 20, or 0 with no
		// items. A qW adds 1 when captioned.u() exceeds 1, multiplies the fourth rectangle
		// argument by captioned.u(), and measures its parent's hhe() when captioned.Z() is null or
		// empty.
		if (element is ItemSelector selector)
		{
			double width = ((selector.GetItems().Count > 0) ? (from item in selector.GetItems()
				select settings.Options.jkm(item, iio())).Max() + 20.0 : 0.0);
			Z(new Rectangle(num, bQFgZ().u(), width + iio().P.Value, bQFgZ().y()));
		}
		else if (element is qW captioned)
		{
			double padding = ((captioned.u() > 1) ? 1.0 : 0.0);
			if (!string.IsNullOrEmpty(captioned.Z()))
			{
				Z(new Rectangle(num, bQFgZ().u(), settings.Options.jkm(captioned.Z(), iio()) + iio().P.Value + padding, bQFgZ().y() * (double)captioned.u()));
			}
			else
			{
				Z(new Rectangle(num, bQFgZ().u(), settings.Options.Z(captioned.GetParent().hhe()) + iio().P.Value + padding, bQFgZ().y() * (double)captioned.u()));
			}
		}
		else
		{
			Z(new Rectangle(num, bQFgZ().u(), bQFgZ().u() + iio().P.Value, bQFgZ().u()));
		}
		// Embedded export skips the bound test and always reports xQ.j.
		if (settings.Embedded)
		{
			return xQ.j;
		}
		Rectangle ownBounds = ((LayoutNode)this).Z();
		num = ownBounds.u() + iio().U.Value.u();
		// An excess below 0.05 counts as fitting: with num 100.04 and a bound of 100, xQ.j is
		// returned; at 100.1 it is xQ.cK.
		if (num - ((LayoutNode)jop()).Z().U() >= 0.05)
		{
			return xQ.cK;
		}
		return xQ.j;
	}

	public override void WriteLayout(RenderTarget target, RenderState state, RenderOptions options)
	{
		target.WWFgZ(((LayoutNode)this).uQFgZ());
		// The third argument removes the iio().P value that ComputePlacement added to the third
		// rectangle argument, and the second is recomputed from jop()'s Z() minus iio().N and this
		// node's C().
		Rectangle bounds = new Rectangle(((LayoutNode)this).Z().Z(), ((YQ)jop()).Z() - iio().N.Value - ((LayoutNode)this).Z().C(), ((LayoutNode)this).Z().U() - iio().P.Value, ((LayoutNode)this).Z().b());
		target.WWFgZ(bounds, options);
	}
}
