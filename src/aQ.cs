/// <summary>
/// Paragraph spacing and indents, in points: line spacing rule (D) and value (b, a multiple for
/// Multiple), space before (d) and after (O), left (U), right (k) and first-line (E) indents,
/// alignment (egg) and snapping to the document grid (v).
/// </summary>
internal sealed class aQ
{
	public vZ D = vZ.Multiple;
	public double b = 1.0;
	public double d;
	public double O;
	public double U;
	public double k;
	public double E;
	public nW egg = nW.Left;
	public bool v = true;

	public aQ Z()
	{
		return (aQ)MemberwiseClone();
	}
}
