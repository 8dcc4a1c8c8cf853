/*
 * A fixed layout element that never draws anything and only places itself horizontally. It takes
 * its x offset from the first child element that passes uQFgZ() and is not a pQ, and it reports
 * the node chain it was built with as its anchor.
 */
using System.Linq;

internal sealed class ContainerElement : bQ
{
    NodeChain chain;

    public ContainerElement(GroupNode group, ParagraphFormat format, NodeChain chain) : base(group, format, 0, 0)
    {
        this.chain = chain;
    }

    public override Document2 GetAnchor => this.chain;

    public override bool IsFixed => true;

    public override xQ ComputeLayout(ExportSettings settings)
    {
        double offset = 0.0;
        bQ first = this.C(false)
            .Cast<bQ>()
            .FirstOrDefault(element => ((LayoutNode)element).uQFgZ() && !(element is pQ));
        // When no child qualifies, the offset stays 0. The rectangle always has zero width and
        // height.
        if (first != null)
        {
            offset = ((LayoutNode)first).Z().u() + first.iio().U.Value.u();
        }
        this.Z(new Rectangle(offset, 0.0, 0.0, 0.0));
        return default(xQ);
    }

    public override void Render(RenderTarget target, RenderState state, RenderOptions options)
    {
    }
}
