/// <summary>
/// Character formatting of a run: fonts for ASCII (t), other Latin (e), East Asian (m) and complex
/// script (M) text, size in points (A, 0 leaves it unset), bold (y), italic (I), underline (g),
/// strikethrough (G), colour (D), hidden (H), raised position in points (N), width scale in
/// percent (c) and letter spacing in points (P).
/// </summary>
internal sealed class ParagraphFormat
{
	public string t;
	public string e;
	public string m;
	public string M;
	public double A;
	public bool? y;
	public bool? I;
	public Aj g;
	public bool G;
	public ColorValue D;
	public bool H;
	public double N;
	public int c = 100;
	public double P;

	public ParagraphFormat Z()
	{
		return (ParagraphFormat)MemberwiseClone();
	}

	public override bool Equals(object obj)
	{
		ParagraphFormat o = obj as ParagraphFormat;
		return o != null && t == o.t && e == o.e && m == o.m && M == o.M && A == o.A && y == o.y && I == o.I
			&& g == o.g && G == o.G && D == o.D && H == o.H && N == o.N && c == o.c && P == o.P;
	}

	public override int GetHashCode()
	{
		return (t ?? string.Empty).GetHashCode() ^ A.GetHashCode() ^ D.GetHashCode() ^ c;
	}
}
