/*
 * Lays out and paints a tab element inside a line of inline nodes. ComputeLayout places the tab
 * after the nearest preceding sibling that has extent, gives Spacer and Gap tabs a fixed width and
 * reports whether the tab fits its container. RenderSegments then paints a background and a leader
 * or underline for the tab kinds that take up space. Stretch and Fill tabs read their leader from
 * the line box, which must be assigned through SetLineBox before rendering.
 */
using System.Linq;

internal sealed class TextFlowNode : InlineLayoutNode
{
    #region Variables

    private readonly TabElement element;
    private LineBox lineBox;

    #endregion

    #region Constructor

    public TextFlowNode(GroupNode group, ParagraphFormat format, TabElement element, byte level, LayoutContext context)
        : base(group, format, level, context)
    {
        this.element = element;
    }

    #endregion

    #region Methods

    public override Document2 GetLayoutMode()
    {
        return this.element;
    }

    public TabKind GetKind()
    {
        return this.element.GetKind();
    }

    public override bool IsExpandable()
    {
        return this.element.GetKind() == TabKind.Stretch || this.element.GetKind() == TabKind.Fill;
    }

    public override bool IsFixed()
    {
        return this.element.GetKind() == TabKind.Left || this.element.GetKind() == TabKind.Right || this.element.GetKind() == TabKind.Center;
    }

    public LineBox GetLineBox()
    {
        return this.lineBox;
    }

    public void SetLineBox(LineBox value)
    {
        this.lineBox = value;
    }

    public override LayoutResult ComputeLayout(ExportSettings settings)
    {
        double left = 0d;
        double width = 0d;

        // Line breaks and siblings without extent are skipped, so the tab is placed after the last
        // visible inline node.
        var previous = (InlineLayoutNode)this.EnumeratePrecedingSiblings(false)
            .FirstOrDefault(node => !(node is LineBreakNode) && (node as InlineLayoutNode).HasExtent());

        if (this.IsExpandable())
        {
            if (previous != null)
            {
                left = previous.GetBounds().GetRight();

                // Insets on both sides are added only when the two formats' insets or their
                // nesting levels differ: a previous right edge of 50 with horizontal insets 2 and
                // 3 gives left 55.
                if (this.GetFormat().Insets != previous.GetFormat().Insets || previous.GetLevel() != this.GetLevel())
                    left += previous.GetFormat().Insets.Value.GetHorizontal() + this.GetFormat().Insets.Value.GetHorizontal();
            }
            else
            {
                left = this.GetFormat().Insets.Value.GetHorizontal();
            }
        }
        else
        {
            if (previous != null)
                left = previous.GetBounds().GetRight() + previous.GetFormat().Insets.Value.GetHorizontal();

            if (this.GetKind() == TabKind.Spacer || this.GetKind() == TabKind.Gap)
                width = 140d;
        }

        // Top is set to the negative ascender, and the fourth argument is the descender.
        base.SetBounds(new Rectangle(left, -this.GetMetrics().GetAscender(), width, this.GetMetrics().GetDescender()));

        // Left, Right and Center tabs, and every tab in embedded mode, are reported as fitting
        // without a width check.
        if (this.IsFixed() || settings.Embedded)
        {
            // A Center tab turns off the stretch of the first text run among its siblings. With no
            // text run, nothing is changed.
            if (this.element.GetKind() == TabKind.Center)
            {
                var run = (TextRunNode)base.EnumerateSiblings(false).FirstOrDefault(node => node is TextRunNode);
                if (run != null)
                    run.GetOptions().Stretch = false;
            }

            return LayoutResult.Fit;
        }

        // Adds 0.05 before comparing: a right edge of 99.96 with zero inset gives 100.01, which
        // exceeds a width of 100 and overflows. The test is a negated greater-than, so a NaN total
        // counts as fitting.
        double right = this.GetBounds().GetRight() + this.GetFormat().Insets.Value.GetHorizontal() + 0.05;
        if (!(right > this.GetContainer().GetBounds().GetWidth()))
            return LayoutResult.Fit;

        return LayoutResult.Overflow;
    }

    public override void RenderSegments(RenderTarget target, RenderState state, RenderOptions options)
    {
        // Only expandable tabs and Spacer or Gap tabs draw; every other kind returns here.
        if (!this.IsExpandable() && this.GetKind() != TabKind.Spacer && this.GetKind() != TabKind.Gap)
            return;

        ColorValue background = this.GetFormat().Background.Value;
        if (background.IsTransparent() || background.IsEmpty())
            background = this.GetFormat().Highlight.Value;

        if (!background.IsTransparent() && !background.IsEmpty())
        {
            // The fill spans the tab's width and the full container height from 0, not just the
            // glyph box.
            var area = new PointPosition[]
            {
                new PointPosition(this.GetBounds().GetLeft(), 0d),
                new PointPosition(this.GetBounds().GetRight(), 0d),
                new PointPosition(this.GetBounds().GetRight(), this.GetContainer().GetBounds().GetHeight()),
                new PointPosition(this.GetBounds().GetLeft(), this.GetContainer().GetBounds().GetHeight())
            };
            target.DrawPath(area, null, new FillStyle().SetColor(background), options);
        }

        TextLayoutMetrics metrics = this.GetMetrics();
        // Baseline of the containing line minus the baseline shift and the font's baseline offset;
        // the container is expected to be a LineLayoutNode.
        double y = (this.GetContainer() as LineLayoutNode).GetBaseline() - this.GetFormat().BaselineShift.Value - metrics.GetBaselineOffset();
        ColorValue color = this.GetFormat().Color.Value;

        if (this.IsExpandable())
        {
            LeaderStyle leader = this.GetLineBox().GetLeader();
            if (leader == LeaderStyle.None)
                return;

            if (leader == LeaderStyle.Dots)
            {
                TextLayoutMetrics fontMetrics = this.GetFormat().GetMetrics();
                int[] characters = new int[] { '.' };

                int glyph = fontMetrics.GetDescriptor().GetGlyphIndex('.').GetValueOrDefault(0);
                // A glyph index of 0 or none means no dots are drawn.
                if (glyph == 0)
                    return;

                double glyphWidth = fontMetrics.GetDescriptor().GetGlyphWidth(glyph).GetValueOrDefault(0d) * fontMetrics.GetCharSpacing();
                // A zero width would stop the loop below from ever advancing, so nothing is drawn.
                if (glyphWidth == 0d)
                    return;

                var glyphs = new GlyphPlacement[] { new GlyphPlacement(glyph, glyphWidth, 0d, 0d) };
                RenderOptions glyphOptions = options.Clone();
                glyphOptions.Translate(0d, y);

                // Draws only whole dots: glyph width 3 in a tab 10 wide gives dots at 0, 3 and 6,
                // and stops because 9+3 exceeds 10.
                for (double offset = 0d; offset + glyphWidth <= this.GetBounds().GetWidth(); offset += glyphWidth)
                    target.DrawGlyphs(characters, glyphs, this.GetFormat(), fontMetrics, glyphOptions, this.GetBounds().GetLeft() + offset, false);

                return;
            }

            var stroke = new StrokeStyle(color.IsEmpty() | color.IsTransparent() ? ColorValue.Black : color);
            stroke.SetWidth(metrics.GetDescriptor().GetUnderlineThickness() * metrics.GetWordSpacing());

            if (leader == LeaderStyle.Dashes)
            {
                y -= metrics.GetDescriptor().GetUnderlinePosition() * metrics.GetWordSpacing();
                stroke.SetLineStyle(LineStyle.Dashed);
            }
            else
            {
                // Any leader other than None, Dots or Dashes is drawn as a solid line at strikeout
                // height.
                y -= metrics.GetDescriptor().GetStrikeoutPosition() * metrics.GetWordSpacing();
                stroke.SetLineStyle(LineStyle.Solid);
            }

            var leaderLine = new PointPosition[]
            {
                new PointPosition(this.GetBounds().GetLeft(), y),
                new PointPosition(this.GetBounds().GetRight(), y)
            };
            target.DrawPath(leaderLine, stroke, null, options);
            return;
        }

        // Spacer and Gap tabs get a solid underline across their width at the font's underline
        // position.
        y -= metrics.GetDescriptor().GetUnderlinePosition() * metrics.GetWordSpacing();

        var line = new PointPosition[]
        {
            new PointPosition(this.GetBounds().GetLeft(), y),
            new PointPosition(this.GetBounds().GetRight(), y)
        };

        var underline = new StrokeStyle(color.IsEmpty() || color.IsTransparent() ? ColorValue.Black : color);
        underline.SetWidth(metrics.GetDescriptor().GetUnderlineThickness() * metrics.GetWordSpacing());
        target.DrawPath(line, underline, null, options);
    }

    #endregion
}
