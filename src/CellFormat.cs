/// <summary>Table cell properties: width, shading, text direction, margins and borders.</summary>
internal sealed class CellFormat
{
	private kj width;
	private ColorValue shading;
	private xj direction;
	/// <summary>
	/// Stays null until the PageDirection overload of Z sets it.
	/// </summary>
	private PageDirection? margins;
	private readonly rZ borders = new rZ();

	public kj Width() { return width; }
	/// <summary>
	/// The Z overloads choose a field by the argument's type.
	/// </summary>
	public void Z(kj value) { width = value; }
	public ColorValue Shading() { return shading; }
	public void Z(ColorValue value) { shading = value; }
	public xj Direction() { return direction; }
	public void Z(xj value) { direction = value; }
	public PageDirection? Margins() { return margins; }
	public void Z(PageDirection value) { margins = value; }
	public rZ hex() { return borders; }
}
