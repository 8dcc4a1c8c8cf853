/// <summary>The kinds of header and footer.</summary>
internal enum JW
{
	HeaderDefault,
	HeaderFirst,
	HeaderEven,
	FooterDefault,
	FooterFirst,
	FooterEven
}
