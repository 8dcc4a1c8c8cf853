/*
 * Holds forty fixed one- or two-character tokens as static fields, and the values match operator
 * names of PDF content streams.
 */
using System;

internal static class EncodedStrings
{
	/// <summary>
	/// From v through c, the values match the path-construction operators.
	/// </summary>
	public static readonly String EncodedText1 = "v";
	public static readonly String EncodedText2 = "h";
	public static readonly String EncodedText3 = "y";
	public static readonly String EncodedText4 = "re";
	public static readonly String EncodedText5 = "l";
	public static readonly String EncodedText6 = "m";
	public static readonly String EncodedText7 = "c";
	/// <summary>
	/// From here through F, the values match path-painting operators, and a star marks the even-odd
	/// variant.
	/// </summary>
	public static readonly String EncodedText8 = "B*";
	public static readonly String EncodedText9 = "B";
	public static readonly String EncodedText10 = "f*";
	public static readonly String EncodedText11 = "S";
	public static readonly String EncodedText12 = "f";
	public static readonly String EncodedText13 = "s";
	public static readonly String EncodedText14 = "n";
	public static readonly String EncodedText15 = "b*";
	public static readonly String EncodedText16 = "b";
	public static readonly String EncodedText17 = "F";
	/// <summary>
	/// W and W* match the clipping operators.
	/// </summary>
	public static readonly String EncodedText18 = "W*";
	public static readonly String EncodedText19 = "W";
	/// <summary>
	/// From T* through Tm, the values match text positioning and text state operators.
	/// </summary>
	public static readonly String EncodedText20 = "T*";
	public static readonly String EncodedText21 = "Td";
	public static readonly String EncodedText22 = "TD";
	public static readonly String EncodedText23 = "Tc";
	public static readonly String EncodedText24 = "Tw";
	public static readonly String EncodedText25 = "Tz";
	public static readonly String EncodedText26 = "TL";
	public static readonly String EncodedText27 = "Tf";
	public static readonly String EncodedText28 = "Tr";
	public static readonly String EncodedText29 = "Ts";
	public static readonly String EncodedText30 = "Tm";
	/// <summary>
	/// BT and ET open and close a text object.
	/// </summary>
	public static readonly String EncodedText31 = "BT";
	public static readonly String EncodedText32 = "ET";
	public static readonly String EncodedText33 = "Tj";
	public static readonly String EncodedText34 = @"'";
	public static readonly String EncodedText35 = "TJ";
	/// <summary>
	/// EncodedText36 and EncodedText37 both hold one double-quote character, written as a doubled
	/// quote in a verbatim literal.
	/// </summary>
	public static readonly String EncodedText36 = @"""";
	public static readonly String EncodedText37 = @"""";
	public static readonly String EncodedText38 = "g";
	public static readonly String EncodedText39 = "G";
	public static readonly String EncodedText40 = "rg";
}
