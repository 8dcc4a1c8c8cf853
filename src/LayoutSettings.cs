/// <summary>
/// Keeps layout settings: an offset, alignment, orientation, a column count and three optional
/// overrides for spacing, border and shading. The optional ones stay unset until their setter runs,
/// and their getters return the type's default while unset. The constructor uses Reset to set the
/// starting values.
/// </summary>
internal sealed class LayoutSettings
{
    private Dimensions offset;
    private ParagraphAlignment alignment;
    private PageDirection orientation;
    private FontSpec? spacing;
    private BorderStyle2? border;
    private ShadingStyle? shading;
    private int columnCount;

    internal LayoutSettings()
    {
        this.Reset();
    }

    public Dimensions Offset()
    {
        return offset;
    }

    public void Offset(Dimensions value)
    {
        offset = value;
    }

    public ParagraphAlignment GetAlignment()
    {
        return this.alignment;
    }

    public void Alignment(ParagraphAlignment value)
    {
        this.alignment = value;
    }

    public PageDirection GetOrientation()
    {
        return this.orientation;
    }

    public void Orientation(PageDirection value)
    {
        this.orientation = value;
    }

    public FontSpec GetSpacing()
    {
        // Returns default(FontSpec) while unset; HasOverrides tells that apart from an explicitly
        // set default.
        return this.spacing.GetValueOrDefault();
    }

    public void Spacing(FontSpec value)
    {
        this.spacing = new FontSpec?(value);
    }

    public BorderStyle2 GetBorder()
    {
        return this.border.GetValueOrDefault();
    }

    public void Border(BorderStyle2 value)
    {
        this.border = new BorderStyle2?(value);
    }

    public ShadingStyle GetShading()
    {
        return this.shading.GetValueOrDefault();
    }

    public void Shading(ShadingStyle value)
    {
        this.shading = new ShadingStyle?(value);
    }

    public int GetColumnCount()
    {
        return this.columnCount;
    }

    public void ColumnCount(int value)
    {
        // Clamped to 1 through 10: 0 gives 1 and 15 gives 10.
        this.columnCount = System.Math.Max(1, System.Math.Min(10, value));
    }

    public bool HasOverrides()
    {
        // True once spacing, border or shading has been set, until Reset clears them.
        return this.spacing.HasValue || this.border.HasValue || this.shading.HasValue;
    }

    public void Reset()
    {
        this.offset = new Dimensions(0d, 0d);
        this.alignment = ParagraphAlignment.Z;
        this.orientation = PageDirection.b;
        this.spacing = default(FontSpec?);
        this.border = default(BorderStyle2?);
        this.shading = default(ShadingStyle?);
        this.columnCount = 1;
    }

    internal LayoutSettings Clone()
    {
        // Copies each field as a shallow copy.
        return (LayoutSettings)this.MemberwiseClone();
    }
}
