/// <summary>
/// Holds rendering options as plain fields with getters and setters that do no checking. HeaderSize
/// starts at 32, Height at 60, Enabled at true, Indent at 16, Dpi at 96 and Ratio at 16, while the
/// rest start at zero, false or null. Zoom and Opacity have no storage of their own: they read
/// Scale and Offset as double, so they change only through those setters and always hold whole
/// numbers.
/// </summary>
internal sealed class RenderSettings : SettingsBase, ISettingsProvider
{
    PageTemplate header;

    int gap, padding;
    bool bordered, italic;

    int offset;
    int scale;

    int headerSize = 32;
    int height = 60;
    bool enabled = true;

    int indent = 16;
    int dpi = 96;
    double ratio = 16;

    public PageTemplate Header
    {
        get { return header; }
        set { header = value; }
    }

    public int HeaderSize
    {
        get { return headerSize; }
        set { headerSize = value; }
    }

    public int Gap
    {
        get { return gap; }
        set { gap = value; }
    }

    public int Padding
    {
        get { return padding; }
        set { padding = value; }
    }

    public int Height
    {
        get { return height; }
        set { height = value; }
    }

    public bool Bordered
    {
        get { return bordered; }
        set { bordered = value; }
    }

    public bool Italic
    {
        get { return italic; }
        set { italic = value; }
    }

    public bool Enabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    public int Indent
    {
        get { return indent; }
        set { indent = value; }
    }

    public int Dpi
    {
        get { return dpi; }
        set { dpi = value; }
    }

    public int Offset
    {
        get { return offset; }
        set { offset = value; }
    }

    public int Scale
    {
        get { return scale; }
        set { scale = value; }
    }

    public double Zoom { get { return Scale; } }

    public double Opacity { get { return Offset; } }

    public double Ratio
    {
        get { return ratio; }
        set { ratio = value; }
    }
}
