/// <summary>Table properties: indent in points, alignment, automatic fit and cell margins.</summary>
internal sealed class TableFormat
{
	private double indent;
	private nW alignment = nW.Left;
	private bool autoFit = true;
	/// <summary>
	/// Defaults: no indent, left alignment, automatic fit on, and 5.4 in the third margin argument
	/// with 0 in the others.
	/// </summary>
	private PageDirection cellMargins = new PageDirection(0.0, 0.0, 5.4, 0.0);

	public double Indent() { return indent; }
	public void Z(double value) { indent = value; }
	public nW Alignment() { return alignment; }
	public void Z(nW value) { alignment = value; }
	public bool AutoFit() { return autoFit; }
	public void Z(bool value) { autoFit = value; }
	public PageDirection CellMargins() { return cellMargins; }
	public void Z(PageDirection value) { cellMargins = value; }

	/// <summary>
	/// MemberwiseClone copies all four fields as they stand; the Z setters differ only by argument
	/// type.
	/// </summary>
	public TableFormat Copy() { return (TableFormat)MemberwiseClone(); }
}
