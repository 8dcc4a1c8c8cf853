/*
 * Represents PDF name tokens as byte arrays in two flavours. Slash-prefixed names come from Create
 * or FromSlashBytes and are written with a leading '/'. Plain names come from FromPlainBytes and
 * are written bare; the content stream operators and file keywords near the end of the class are
 * plain names. The many static fields are built once, in declaration order, while the type
 * initialises, so other code can reuse common names instead of allocating them again. Equality and
 * hashing look at both the flavour and the exact bytes, and WriteTo feeds the bytes to a ByteSink
 * one at a time through one of two sink methods.
 */
using SautinSoft.Pdf.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SautinSoft.Pdf.Objects
{
	/// <summary>
	/// The flavour of an instance is fixed by which private nested subclass holds it and is read
	/// back through IsPlain. The bytes sit in m_value, set once by the factory methods through an
	/// object initialiser. Implementing IEquatable lets dictionaries and hash sets keyed by PdfName
	/// use the byte-wise Equals below instead of reference identity. Two separately created names
	/// with the same text and the same flavour are therefore interchangeable keys, while predefined
	/// fields are just convenient shared instances.
	/// </summary>
	public abstract class PdfName : PdfBasicValue, IEquatable<PdfName>
	{
		/// <summary>
		/// Filled by GetHashCode on its first call and reused on every later call; null means the
		/// hash has not been computed yet. Nothing ever resets it, so the bytes in m_value must
		/// stay unchanged from that first call on, or a name stored in a hash table would sit in a
		/// bucket that no longer matches its contents.
		/// </summary>
		private int? _hash;
		/// <summary>
		/// The name's bytes without any '/' prefix. For Create they are the UTF-8 encoding of the
		/// given text; for the internal plain keys they come from PdfEncoding.PDFDoc. It is
		/// assigned only inside FromSlashBytes and FromPlainBytes, and GetBytes hands out this same
		/// array.
		/// </summary>
		private byte[] m_value;

		/// <summary>
		/// True for names written bare, false for names written after a '/'. Equals, GetHashCode
		/// and ToString all consult it, so the flavour is part of a name's identity and not only of
		/// its written form: a plain and a slash name holding identical bytes are different names.
		/// </summary>
		internal abstract bool IsPlain();

		//------------------------------------------------------------------
		//------------------ Predefined Names in PDF ------------------
		//------------------------------------------------------------------
		public static readonly PdfName Empty = FromSlashBytes(new byte[] { });
		/// <summary>
		/// Every public field from here down to Zoom is built by Create, so each is slash-prefixed
		/// and holds the UTF-8 bytes of the quoted text, not of the identifier. _3D holds "3D"
		/// because a C# identifier cannot start with a digit. Static initialisers run in the order
		/// they are written. Create reads no static field, so calling it at any position in this
		/// list works, but a field read before its own line has run is still null.
		/// </summary>
		public static readonly PdfName _3D = Create("3D");
		public static readonly PdfName _3DA = Create("3DA");
		public static readonly PdfName _3DB = Create("3DB");
		/// <summary>
		/// The leading underscore exists only in the identifier; the stored bytes begin with the
		/// digit, so this name prints as /3DCrossSection and matches Create("3DCrossSection").
		/// </summary>
		public static readonly PdfName _3DCrossSection = Create("3DCrossSection");
		public static readonly PdfName _3DD = Create("3DD");
		public static readonly PdfName _3DI = Create("3DI");
		public static readonly PdfName _3DV = Create("3DV");
		public static readonly PdfName _3DView = Create("3DView");
		/// <summary>
		/// Comparison is byte-exact and case-sensitive, so a and A are two different names and
		/// Equals between them is false. The same holds for the pairs ca and CA, op and OP, r and
		/// R, Dp and DP, Fl and FL, and max and MaxLen-style neighbours further down.
		/// </summary>
		public static readonly PdfName a = Create("a");
		public static readonly PdfName A = Create("A");
		public static readonly PdfName A85 = Create("A85");
		public static readonly PdfName AA = Create("AA");
		public static readonly PdfName AC = Create("AC");
		public static readonly PdfName AbsoluteColorimetric = Create("AbsoluteColorimetric");
		public static readonly PdfName AcroForm = Create("AcroForm");
		public static readonly PdfName Action = Create("Action");
		public static readonly PdfName ActualText = Create("ActualText");
		public static readonly PdfName ADBE = Create("ADBE");
		/// <summary>
		/// Dots in the text become underscores in the identifier. The stored bytes keep the dots,
		/// so this name prints as /adbe.pkcs7.detached and is equal only to a name created from
		/// that exact string.
		/// </summary>
		public static readonly PdfName Adbe_pkcs7_detached = Create("adbe.pkcs7.detached");
		public static readonly PdfName Adbe_pkcs7_s4 = Create("adbe.pkcs7.s4");
		public static readonly PdfName Adbe_pkcs7_s5 = Create("adbe.pkcs7.s5");
		public static readonly PdfName Adbe_pkcs7_sha1 = Create("adbe.pkcs7.sha1");
		/// <summary>
		/// One underscore in this identifier stands for a '.' in the text, but the one in rsa_sha1
		/// is a real underscore byte. Only the quoted text matters for equality and output, so the
		/// identifier is no guide to the bytes.
		/// </summary>
		public static readonly PdfName Adbe_x509_rsa_sha1 = Create("adbe.x509.rsa_sha1");
		public static readonly PdfName Adobe_PPKLite = Create("Adobe.PPKLite");
		public static readonly PdfName Adobe_PPKMS = Create("Adobe.PPKMS");
		public static readonly PdfName Adobe_PubSec = Create("Adobe.PubSec");
		public static readonly PdfName AESV2 = Create("AESV2");
		public static readonly PdfName AESV3 = Create("AESV3");
		public static readonly PdfName AF = Create("AF");
		public static readonly PdfName AFRelationship = Create("AFRelationship");
		public static readonly PdfName After = Create("After");
		public static readonly PdfName AHx = Create("AHx");
		public static readonly PdfName AIS = Create("AIS");
		/// <summary>
		/// The identifier's casing differs from the stored text "ALaw". Lookups go by bytes, so
		/// Create("Alaw") would not be equal to this field.
		/// </summary>
		public static readonly PdfName Alaw = Create("ALaw");
		public static readonly PdfName All = Create("All");
		public static readonly PdfName AllOff = Create("AllOff");
		public static readonly PdfName AllOn = Create("AllOn");
		public static readonly PdfName Alt = Create("Alt");
		public static readonly PdfName Alternate = Create("Alternate");
		public static readonly PdfName Alternates = Create("Alternates");
		public static readonly PdfName AlternatePresentations = Create("AlternatePresentations");
		public static readonly PdfName Alternative = Create("Alternative");
		public static readonly PdfName AN = Create("AN");
		public static readonly PdfName And = Create("And");
		public static readonly PdfName Annot = Create("Annot");
		public static readonly PdfName Annots = Create("Annots");
		public static readonly PdfName Annotation = Create("Annotation");
		public static readonly PdfName AnnotStates = Create("AnnotStates");
		public static readonly PdfName AntiAlias = Create("AntiAlias");
		public static readonly PdfName AnyOff = Create("AnyOff");
		public static readonly PdfName AnyOn = Create("AnyOn");
		public static readonly PdfName AP = Create("AP");
		public static readonly PdfName App = Create("App");
		public static readonly PdfName AppDefault = Create("AppDefault");
		/// <summary>
		/// The text contains a '/', which is stored as an ordinary byte. When written by
		/// SlashPrefixedName, the leading prefix goes through u, while this inner '/' falls into
		/// the delimiter cases of WriteTo and goes through gpf. ToString does no such per-byte work
		/// and simply returns "/application/octet-stream".
		/// </summary>
		public static readonly PdfName ApplicationOctetStream = Create("application/octet-stream");
		public static readonly PdfName ApplicationPdf = Create("application/pdf");
		public static readonly PdfName ApplicationXml = Create("application/xml");
		public static readonly PdfName Approved = Create("Approved");
		public static readonly PdfName Art = Create("Art");
		public static readonly PdfName ArtBox = Create("ArtBox");
		public static readonly PdfName Artifact = Create("Artifact");
		public static readonly PdfName AS = Create("AS");
		public static readonly PdfName Ascent = Create("Ascent");
		public static readonly PdfName ASCII85Decode = Create("ASCII85Decode");
		public static readonly PdfName ASCIIHexDecode = Create("ASCIIHexDecode");
		public static readonly PdfName Aside = Create("Aside");
		public static readonly PdfName AsIs = Create("AsIs");
		public static readonly PdfName AuthEvent = Create("AuthEvent");
		public static readonly PdfName Author = Create("Author");
		public static readonly PdfName AvgWidth = Create("AvgWidth");
		public static readonly PdfName B = Create("B");
		public static readonly PdfName Background = Create("Background");
		public static readonly PdfName BackgroundColor = Create("BackgroundColor");
		public static readonly PdfName BaseFont = Create("BaseFont");
		public static readonly PdfName BaseEncoding = Create("BaseEncoding");
		public static readonly PdfName BaselineShift = Create("BaselineShift");
		public static readonly PdfName BaseState = Create("BaseState");
		public static readonly PdfName BaseVersion = Create("BaseVersion");
		public static readonly PdfName Bates = Create("Bates");
		public static readonly PdfName BBox = Create("BBox");
		public static readonly PdfName BE = Create("BE");
		public static readonly PdfName Before = Create("Before");
		public static readonly PdfName BC = Create("BC");
		public static readonly PdfName BG = Create("BG");
		public static readonly PdfName BG2 = Create("BG2");
		public static readonly PdfName BibEntry = Create("BibEntry");
		public static readonly PdfName BitsPerComponent = Create("BitsPerComponent");
		public static readonly PdfName BitsPerCoordinate = Create("BitsPerCoordinate");
		public static readonly PdfName BitsPerFlag = Create("BitsPerFlag");
		public static readonly PdfName BitsPerSample = Create("BitsPerSample");
		public static readonly PdfName Bl = Create("Bl");
		public static readonly PdfName BlackIs1 = Create("BlackIs1");
		public static readonly PdfName BlackPoint = Create("BlackPoint");
		public static readonly PdfName BleedBox = Create("BleedBox");
		public static readonly PdfName Block = Create("Block");
		public static readonly PdfName BlockAlign = Create("BlockAlign");
		public static readonly PdfName BlockQuote = Create("BlockQuote");
		public static readonly PdfName BM = Create("BM");
		public static readonly PdfName Book = Create("Book");
		public static readonly PdfName Border = Create("Border");
		public static readonly PdfName BorderColor = Create("BorderColor");
		public static readonly PdfName BorderStyle = Create("BorderStyle");
		public static readonly PdfName BorderThickness = Create("BorderThickness");
		public static readonly PdfName Both = Create("Both");
		public static readonly PdfName Bounds = Create("Bounds");
		public static readonly PdfName BoxColorInfo = Create("BoxColorInfo");
		public static readonly PdfName BPC = Create("BPC");
		public static readonly PdfName BS = Create("BS");
		public static readonly PdfName Btn = Create("Btn");
		public static readonly PdfName Butt = Create("Butt");
		public static readonly PdfName ByteRange = Create("ByteRange");
		public static readonly PdfName C = Create("C");
		public static readonly PdfName C0 = Create("C0");
		public static readonly PdfName C1 = Create("C1");
		public static readonly PdfName CA = Create("CA");
		/// <summary>
		/// Lowercase ca and uppercase CA above hold different first and second bytes, so they are
		/// separate keys in any dictionary keyed by PdfName.
		/// </summary>
		public static readonly PdfName ca = Create("ca");
		public static readonly PdfName CalGray = Create("CalGray");
		public static readonly PdfName CalRGB = Create("CalRGB");
		public static readonly PdfName CapHeight = Create("CapHeight");
		public static readonly PdfName Cap = Create("Cap");
		public static readonly PdfName Caption = Create("Caption");
		public static readonly PdfName CardBackground = Create("CardBackground");
		public static readonly PdfName CardBorder = Create("CardBorder");
		public static readonly PdfName Caret = Create("Caret");
		public static readonly PdfName Catalog = Create("Catalog");
		public static readonly PdfName Category = Create("Category");
		public static readonly PdfName CCITTFaxDecode = Create("CCITTFaxDecode");
		public static readonly PdfName Center = Create("Center");
		public static readonly PdfName CenterWindow = Create("CenterWindow");
		public static readonly PdfName Cert = Create("Cert");
		public static readonly PdfName Certs = Create("Certs");
		public static readonly PdfName CF = Create("CF");
		public static readonly PdfName CFF = Create("CFF");
		public static readonly PdfName CFM = Create("CFM");
		public static readonly PdfName Ch = Create("Ch");
		public static readonly PdfName CheckSum = Create("CheckSum");
		public static readonly PdfName Child = Create("Child");
		public static readonly PdfName CI = Create("CI");
		public static readonly PdfName CIDFontType0 = Create("CIDFontType0");
		public static readonly PdfName CIDFontType2 = Create("CIDFontType2");
		public static readonly PdfName CIDSet = Create("CIDSet");
		public static readonly PdfName CIDSystemInfo = Create("CIDSystemInfo");
		public static readonly PdfName CIDToGIDMap = Create("CIDToGIDMap");
		public static readonly PdfName Circle = Create("Circle");
		public static readonly PdfName CL = Create("CL");
		public static readonly PdfName ClosedArrow = Create("ClosedArrow");
		public static readonly PdfName CMapName = Create("CMapName");
		public static readonly PdfName CMYK = Create("CMYK");
		public static readonly PdfName CO = Create("CO");
		public static readonly PdfName Code = Create("Code");
		public static readonly PdfName Collection = Create("Collection");
		public static readonly PdfName ColSpan = Create("ColSpan");
		public static readonly PdfName ColumnCount = Create("ColumnCount");
		public static readonly PdfName ColumnGap = Create("ColumnGap");
		public static readonly PdfName ColumnWidths = Create("ColumnWidths");
		public static readonly PdfName ContactInfo = Create("ContactInfo");
		public static readonly PdfName CharProcs = Create("CharProcs");
		public static readonly PdfName Color = Create("Color");
		public static readonly PdfName ColorBurn = Create("ColorBurn");
		public static readonly PdfName ColorDodge = Create("ColorDodge");
		public static readonly PdfName Colorants = Create("Colorants");
		public static readonly PdfName Colors = Create("Colors");
		public static readonly PdfName ColorSpace = Create("ColorSpace");
		public static readonly PdfName ColorTransform = Create("ColorTransform");
		public static readonly PdfName Column = Create("Column");
		public static readonly PdfName Columns = Create("Columns");
		public static readonly PdfName Compatible = Create("Compatible");
		public static readonly PdfName CompressedSize = Create("CompressedSize");
		public static readonly PdfName Confidential = Create("Confidential");
		public static readonly PdfName Configs = Create("Configs");
		public static readonly PdfName Contents = Create("Contents");
		public static readonly PdfName Coords = Create("Coords");
		public static readonly PdfName Count = Create("Count");
		public static readonly PdfName CP = Create("CP");
		public static readonly PdfName CRL = Create("CRL");
		public static readonly PdfName CRLs = Create("CRLs");
		public static readonly PdfName CreationDate = Create("CreationDate");
		public static readonly PdfName Creator = Create("Creator");
		public static readonly PdfName CreatorInfo = Create("CreatorInfo");
		public static readonly PdfName CropBox = Create("CropBox");
		public static readonly PdfName Crypt = Create("Crypt");
		public static readonly PdfName CS = Create("CS");
		public static readonly PdfName CT = Create("CT");
		public static readonly PdfName D = Create("D");
		public static readonly PdfName DA = Create("DA");
		public static readonly PdfName DamagedRowsBeforeError = Create("DamagedRowsBeforeError");
		public static readonly PdfName Darken = Create("Darken");
		public static readonly PdfName Dashed = Create("Dashed");
		public static readonly PdfName Data = Create("Data");
		public static readonly PdfName DCTDecode = Create("DCTDecode");
		/// <summary>
		/// DCT is a separate two-byte-longer-or-shorter name from DCTDecode above. SequenceEqual
		/// compares whole sequences, including length, so a name is never equal to a prefix of
		/// itself.
		/// </summary>
		public static readonly PdfName DCT = Create("DCT");
		public static readonly PdfName Decimal = Create("Decimal");
		public static readonly PdfName Decode = Create("Decode");
		public static readonly PdfName DecodeParms = Create("DecodeParms");
		public static readonly PdfName Default = Create("Default");
		public static readonly PdfName DefaultCMYK = Create("DefaultCMYK");
		public static readonly PdfName DefaultCryptFilter = Create("DefaultCryptFilter");
		public static readonly PdfName DefaultGray = Create("DefaultGray");
		public static readonly PdfName DefaultRGB = Create("DefaultRGB");
		public static readonly PdfName Departmental = Create("Departmental");
		public static readonly PdfName DescendantFonts = Create("DescendantFonts");
		public static readonly PdfName Desc = Create("Desc");
		public static readonly PdfName Descent = Create("Descent");
		public static readonly PdfName Design = Create("Design");
		public static readonly PdfName Dest = Create("Dest");
		public static readonly PdfName DestOutputProfile = Create("DestOutputProfile");
		public static readonly PdfName Dests = Create("Dests");
		public static readonly PdfName DeviceCMY = Create("DeviceCMY");
		public static readonly PdfName DeviceCMYK = Create("DeviceCMYK");
		public static readonly PdfName DeviceGray = Create("DeviceGray");
		public static readonly PdfName DeviceN = Create("DeviceN");
		public static readonly PdfName DeviceRGB = Create("DeviceRGB");
		public static readonly PdfName DeviceRGBK = Create("DeviceRGBK");
		public static readonly PdfName Diamond = Create("Diamond");
		public static readonly PdfName Difference = Create("Difference");
		public static readonly PdfName Differences = Create("Differences");
		public static readonly PdfName Div = Create("Div");
		public static readonly PdfName DigestLocation = Create("DigestLocation");
		public static readonly PdfName DigestMethod = Create("DigestMethod");
		public static readonly PdfName DigestValue = Create("DigestValue");
		public static readonly PdfName Direction = Create("Direction");
		public static readonly PdfName Disc = Create("Disc");
		public static readonly PdfName DisplayDocTitle = Create("DisplayDocTitle");
		public static readonly PdfName DL = Create("DL");
		public static readonly PdfName DocMDP = Create("DocMDP");
		public static readonly PdfName DocOpen = Create("DocOpen");
		public static readonly PdfName DocTimeStamp = Create("DocTimeStamp");
		public static readonly PdfName Document = Create("Document");
		public static readonly PdfName DocumentFragment = Create("DocumentFragment");
		public static readonly PdfName Domain = Create("Domain");
		public static readonly PdfName Dotted = Create("Dotted");
		public static readonly PdfName DOS = Create("DOS");
		public static readonly PdfName Double = Create("Double");
		public static readonly PdfName DP = Create("DP");
		/// <summary>
		/// Dp and DP differ only in the case of the second byte, which is enough for Equals to keep
		/// them apart.
		/// </summary>
		public static readonly PdfName Dp = Create("Dp");
		public static readonly PdfName DPart = Create("DPart");
		public static readonly PdfName DR = Create("DR");
		public static readonly PdfName Draft = Create("Draft");
		public static readonly PdfName DS = Create("DS");
		public static readonly PdfName DSS = Create("DSS");
		public static readonly PdfName Duplex = Create("Duplex");
		public static readonly PdfName DuplexFlipShortEdge = Create("DuplexFlipShortEdge");
		public static readonly PdfName DuplexFlipLongEdge = Create("DuplexFlipLongEdge");
		public static readonly PdfName Dur = Create("Dur");
		public static readonly PdfName DV = Create("DV");
		public static readonly PdfName DW = Create("DW");
		public static readonly PdfName E = Create("E");
		public static readonly PdfName EarlyChange = Create("EarlyChange");
		public static readonly PdfName EF = Create("EF");
		public static readonly PdfName EFF = Create("EFF");
		public static readonly PdfName EFOpen = Create("EFOpen");
		public static readonly PdfName Em = Create("Em");
		public static readonly PdfName EmbeddedFile = Create("EmbeddedFile");
		public static readonly PdfName EmbeddedFiles = Create("EmbeddedFiles");
		public static readonly PdfName Encode = Create("Encode");
		public static readonly PdfName EncodedByteAlign = Create("EncodedByteAlign");
		public static readonly PdfName Encoding = Create("Encoding");
		public static readonly PdfName Encrypt = Create("Encrypt");
		public static readonly PdfName EncryptMetadata = Create("EncryptMetadata");
		public static readonly PdfName EncryptedPayload = Create("EncryptedPayload");
		public static readonly PdfName End = Create("End");
		public static readonly PdfName EndIndent = Create("EndIndent");
		public static readonly PdfName EndOfBlock = Create("EndOfBlock");
		public static readonly PdfName EndOfLine = Create("EndOfLine");
		public static readonly PdfName Enforce = Create("Enforce");
		public static readonly PdfName EP = Create("EP");
		public static readonly PdfName ESIC = Create("ESIC");
		/// <summary>
		/// The identifier is all upper case, but the stored text is "ETSI.CAdES.detached" with its
		/// mixed case and dots. Comparisons use those exact bytes.
		/// </summary>
		public static readonly PdfName ETSI_CAdES_DETACHED = Create("ETSI.CAdES.detached");
		public static readonly PdfName ETSI_RFC3161 = Create("ETSI.RFC3161");
		public static readonly PdfName Event = Create("Event");
		public static readonly PdfName Exclude = Create("Exclude");
		public static readonly PdfName Exclusion = Create("Exclusion");
		public static readonly PdfName ExData = Create("ExData");
		public static readonly PdfName Experimental = Create("Experimental");
		public static readonly PdfName Expired = Create("Expired");
		public static readonly PdfName Export = Create("Export");
		public static readonly PdfName ExportState = Create("ExportState");
		public static readonly PdfName Extend = Create("Extend");
		public static readonly PdfName Extends = Create("Extends");
		public static readonly PdfName Extensions = Create("Extensions");
		public static readonly PdfName ExtensionLevel = Create("ExtensionLevel");
		public static readonly PdfName ExtGState = Create("ExtGState");
		public static readonly PdfName F = Create("F");
		/// <summary>
		/// Despite holding the text "false", this is a slash-prefixed name object and prints as
		/// /false. FalseKey further down is plain, so Equals between the two is false whatever
		/// their bytes, because the flavour check fails first.
		/// </summary>
		public static readonly PdfName False = Create("false");
		public static readonly PdfName Ff = Create("Ff");
		public static readonly PdfName FieldMDP = Create("FieldMDP");
		public static readonly PdfName Fields = Create("Fields");
		public static readonly PdfName Figure = Create("Figure");
		public static readonly PdfName FileAttachment = Create("FileAttachment");
		public static readonly PdfName Filespec = Create("Filespec");
		public static readonly PdfName Filter = Create("Filter");
		public static readonly PdfName FFilter = Create("FFilter");
		public static readonly PdfName FDecodeParams = Create("FDecodeParams");
		public static readonly PdfName FENote = Create("FENote");
		public static readonly PdfName FilmStrip = Create("FilmStrip");
		public static readonly PdfName Final = Create("Final");
		public static readonly PdfName First = Create("First");
		public static readonly PdfName FirstChar = Create("FirstChar");
		public static readonly PdfName FirstPage = Create("FirstPage");
		public static readonly PdfName FB = Create("FB");
		public static readonly PdfName Fit = Create("Fit");
		public static readonly PdfName FitB = Create("FitB");
		public static readonly PdfName FitBH = Create("FitBH");
		public static readonly PdfName FitBV = Create("FitBV");
		public static readonly PdfName FitH = Create("FitH");
		public static readonly PdfName FitR = Create("FitR");
		public static readonly PdfName FitV = Create("FitV");
		public static readonly PdfName FitWindow = Create("FitWindow");
		public static readonly PdfName FixedPrint = Create("FixedPrint");
		public static readonly PdfName Fl = Create("Fl");
		/// <summary>
		/// FL and Fl above differ only in the case of the second byte, so they never compare equal.
		/// </summary>
		public static readonly PdfName FL = Create("FL");
		public static readonly PdfName Flags = Create("Flags");
		public static readonly PdfName FlateDecode = Create("FlateDecode");
		public static readonly PdfName Fo = Create("Fo");
		public static readonly PdfName Folders = Create("Folders");
		public static readonly PdfName Font = Create("Font");
		public static readonly PdfName FontBBox = Create("FontBBox");
		public static readonly PdfName FontDescriptor = Create("FontDescriptor");
		public static readonly PdfName FontFamily = Create("FontFamily");
		public static readonly PdfName FontFauxing = Create("FontFauxing");
		public static readonly PdfName FontFile = Create("FontFile");
		public static readonly PdfName FontFile2 = Create("FontFile2");
		public static readonly PdfName FontFile3 = Create("FontFile3");
		public static readonly PdfName FontMatrix = Create("FontMatrix");
		public static readonly PdfName FontName = Create("FontName");
		public static readonly PdfName FontWeight = Create("FontWeight");
		public static readonly PdfName FontStretch = Create("FontStretch");
		public static readonly PdfName Footer = Create("Footer");
		public static readonly PdfName ForComment = Create("ForComment");
		public static readonly PdfName Form = Create("Form");
		public static readonly PdfName FormData = Create("FormData");
		public static readonly PdfName ForPublicRelease = Create("ForPublicRelease");
		public static readonly PdfName FormType = Create("FormType");
		public static readonly PdfName FreeText = Create("FreeText");
		public static readonly PdfName FreeTextCallout = Create("FreeTextCallout");
		public static readonly PdfName FreeTextTypeWriter = Create("FreeTextTypeWriter");
		public static readonly PdfName FS = Create("FS");
		public static readonly PdfName Formula = Create("Formula");
		public static readonly PdfName FT = Create("FT");
		public static readonly PdfName Free = Create("Free");
		public static readonly PdfName FreeForm = Create("FreeForm");
		public static readonly PdfName FullScreen = Create("FullScreen");
		public static readonly PdfName Function = Create("Function");
		public static readonly PdfName Functions = Create("Functions");
		public static readonly PdfName FunctionType = Create("FunctionType");
		public static readonly PdfName G = Create("G");
		public static readonly PdfName Gamma = Create("Gamma");
		public static readonly PdfName GlyphOrientationVertical = Create("GlyphOrientationVertical");
		public static readonly PdfName GoTo = Create("GoTo");
		public static readonly PdfName GoTo3DView = Create("GoTo3DView");
		public static readonly PdfName GoToDp = Create("GoToDp");
		public static readonly PdfName GoToE = Create("GoToE");
		public static readonly PdfName GoToR = Create("GoToR");
		public static readonly PdfName Graph = Create("Graph");
		public static readonly PdfName Group = Create("Group");
		public static readonly PdfName Groove = Create("Groove");
		public static readonly PdfName GTS_PDFA1 = Create("GTS_PDFA1");
		public static readonly PdfName H = Create("H");
		public static readonly PdfName H1 = Create("H1");
		public static readonly PdfName H2 = Create("H2");
		public static readonly PdfName H3 = Create("H3");
		public static readonly PdfName H4 = Create("H4");
		public static readonly PdfName H5 = Create("H5");
		public static readonly PdfName H6 = Create("H6");
		public static readonly PdfName HalftoneType = Create("HalftoneType");
		public static readonly PdfName HalftoneName = Create("HalftoneName");
		public static readonly PdfName HardLight = Create("HardLight");
		public static readonly PdfName Header = Create("Header");
		public static readonly PdfName Headers = Create("Headers");
		public static readonly PdfName Height = Create("Height");
		public static readonly PdfName Hide = Create("Hide");
		public static readonly PdfName Hidden = Create("Hidden");
		public static readonly PdfName HideMenubar = Create("HideMenubar");
		public static readonly PdfName HideToolbar = Create("HideToolbar");
		public static readonly PdfName HideWindowUI = Create("HideWindowUI");
		public static readonly PdfName Highlight = Create("Highlight");
		public static readonly PdfName HT = Create("HT");
		public static readonly PdfName HTO = Create("HTO");
		public static readonly PdfName HTP = Create("HTP");
		public static readonly PdfName Hue = Create("Hue");
		public static readonly PdfName I = Create("I");
		public static readonly PdfName IC = Create("IC");
		public static readonly PdfName ICCBased = Create("ICCBased");
		public static readonly PdfName ID = Create("ID");
		public static readonly PdfName IDS = Create("IDS");
		public static readonly PdfName IX = Create("IX");
		public static readonly PdfName Identity = Create("Identity");
		/// <summary>
		/// '-' is a printable byte outside the delimiter list of WriteTo, so after the prefix every
		/// byte of Identity-H goes through u.
		/// </summary>
		public static readonly PdfName IdentityH = Create("Identity-H");
		public static readonly PdfName IdentityV = Create("Identity-V");
		public static readonly PdfName Inset = Create("Inset");
		public static readonly PdfName Image = Create("Image");
		public static readonly PdfName ImageMask = Create("ImageMask");
		public static readonly PdfName IM = Create("IM");
		public static readonly PdfName ImportData = Create("ImportData");
		public static readonly PdfName ipa = Create("ipa");
		public static readonly PdfName IF = Create("IF");
		public static readonly PdfName Include = Create("Include");
		public static readonly PdfName Index = Create("Index");
		public static readonly PdfName Indexed = Create("Indexed");
		public static readonly PdfName Info = Create("Info");
		public static readonly PdfName Inline = Create("Inline");
		public static readonly PdfName InlineAlign = Create("InlineAlign");
		public static readonly PdfName Ink = Create("Ink");
		public static readonly PdfName InkList = Create("InkList");
		public static readonly PdfName Intent = Create("Intent");
		public static readonly PdfName Interpolate = Create("Interpolate");
		public static readonly PdfName IRT = Create("IRT");
		public static readonly PdfName IsMap = Create("IsMap");
		public static readonly PdfName ItalicAngle = Create("ItalicAngle");
		public static readonly PdfName IT = Create("IT");
		public static readonly PdfName JavaScript = Create("JavaScript");
		public static readonly PdfName JBIG2Decode = Create("JBIG2Decode");
		public static readonly PdfName JBIG2Globals = Create("JBIG2Globals");
		public static readonly PdfName JPXDecode = Create("JPXDecode");
		public static readonly PdfName JS = Create("JS");
		public static readonly PdfName Justify = Create("Justify");
		public static readonly PdfName K = Create("K");
		public static readonly PdfName Keywords = Create("Keywords");
		public static readonly PdfName Kids = Create("Kids");
		public static readonly PdfName L2R = Create("L2R");
		public static readonly PdfName L = Create("L");
		public static readonly PdfName Lab = Create("Lab");
		public static readonly PdfName Lang = Create("Lang");
		public static readonly PdfName Language = Create("Language");
		public static readonly PdfName Last = Create("Last");
		public static readonly PdfName LastChar = Create("LastChar");
		public static readonly PdfName LastModified = Create("LastModified");
		public static readonly PdfName LastPage = Create("LastPage");
		public static readonly PdfName Launch = Create("Launch");
		public static readonly PdfName Layout = Create("Layout");
		public static readonly PdfName Lbl = Create("Lbl");
		public static readonly PdfName LBody = Create("LBody");
		public static readonly PdfName LC = Create("LC");
		public static readonly PdfName Leading = Create("Leading");
		public static readonly PdfName LE = Create("LE");
		public static readonly PdfName Length = Create("Length");
		public static readonly PdfName Length1 = Create("Length1");
		public static readonly PdfName LI = Create("LI");
		public static readonly PdfName Lighten = Create("Lighten");
		public static readonly PdfName Limits = Create("Limits");
		public static readonly PdfName Line = Create("Line");
		public static readonly PdfName Linear = Create("Linear");
		public static readonly PdfName LineArrow = Create("LineArrow");
		public static readonly PdfName LineHeight = Create("LineHeight");
		public static readonly PdfName LineNum = Create("LineNum");
		public static readonly PdfName LineThrough = Create("LineThrough");
		public static readonly PdfName Link = Create("Link");
		public static readonly PdfName List = Create("List");
		public static readonly PdfName ListMode = Create("ListMode");
		public static readonly PdfName ListNumbering = Create("ListNumbering");
		public static readonly PdfName LJ = Create("LJ");
		public static readonly PdfName LL = Create("LL");
		public static readonly PdfName LLE = Create("LLE");
		public static readonly PdfName LLO = Create("LLO");
		public static readonly PdfName Lock = Create("Lock");
		public static readonly PdfName Locked = Create("Locked");
		public static readonly PdfName Location = Create("Location");
		public static readonly PdfName LowerAlpha = Create("LowerAlpha");
		public static readonly PdfName LowerRoman = Create("LowerRoman");
		public static readonly PdfName Luminosity = Create("Luminosity");
		public static readonly PdfName LW = Create("LW");
		public static readonly PdfName LZWDecode = Create("LZWDecode");
		public static readonly PdfName LZW = Create("LZW");
		public static readonly PdfName M = Create("M");
		public static readonly PdfName Mac = Create("Mac");
		public static readonly PdfName MacExpertEncoding = Create("MacExpertEncoding");
		public static readonly PdfName MacRomanEncoding = Create("MacRomanEncoding");
		public static readonly PdfName Marked = Create("Marked");
		public static readonly PdfName MarkInfo = Create("MarkInfo");
		public static readonly PdfName Markup = Create("Markup");
		public static readonly PdfName Markup3D = Create("Markup3D");
		public static readonly PdfName MarkStyle = Create("MarkStyle");
		public static readonly PdfName Mask = Create("Mask");
		public static readonly PdfName Matrix = Create("Matrix");
		public static readonly PdfName Matte = Create("Matte");
		/// <summary>
		/// Lowercase max and min below are separate from any capitalised name. Each holds exactly
		/// the three lowercase bytes shown.
		/// </summary>
		public static readonly PdfName max = Create("max");
		public static readonly PdfName MaxLen = Create("MaxLen");
		public static readonly PdfName MaxWidth = Create("MaxWidth");
		public static readonly PdfName MCD = Create("MCD");
		public static readonly PdfName MCID = Create("MCID");
		public static readonly PdfName MCR = Create("MCR");
		public static readonly PdfName MD5 = Create("MD5");
		public static readonly PdfName Measure = Create("Measure");
		public static readonly PdfName MediaBox = Create("MediaBox");
		public static readonly PdfName MediaClip = Create("MediaClip");
		public static readonly PdfName Metadata = Create("Metadata");
		public static readonly PdfName Middle = Create("Middle");
		public static readonly PdfName min = Create("min");
		public static readonly PdfName Mix = Create("Mix");
		public static readonly PdfName MissingWidth = Create("MissingWidth");
		public static readonly PdfName MK = Create("MK");
		public static readonly PdfName ML = Create("ML");
		public static readonly PdfName MMType1 = Create("MMType1");
		public static readonly PdfName MN = Create("MN");
		public static readonly PdfName ModDate = Create("ModDate");
		public static readonly PdfName Movie = Create("Movie");
		public static readonly PdfName MR = Create("MR");
		public static readonly PdfName MuLaw = Create("MuLaw");
		public static readonly PdfName Multiply = Create("Multiply");
		public static readonly PdfName N = Create("N");
		public static readonly PdfName NA = Create("NA");
		public static readonly PdfName Name = Create("Name");
		public static readonly PdfName Named = Create("Named");
		public static readonly PdfName Names = Create("Names");
		public static readonly PdfName Namespace = Create("Namespace");
		public static readonly PdfName Namespaces = Create("Namespaces");
		public static readonly PdfName Navigator = Create("Navigator");
		public static readonly PdfName NeedAppearances = Create("NeedAppearances");
		public static readonly PdfName NeedsRendering = Create("NeedsRendering");
		public static readonly PdfName NewWindow = Create("NewWindow");
		public static readonly PdfName Next = Create("Next");
		public static readonly PdfName NextPage = Create("NextPage");
		public static readonly PdfName NM = Create("NM");
		public static readonly PdfName NonFullScreenPageMode = Create("NonFullScreenPageMode");
		public static readonly PdfName None = Create("None");
		public static readonly PdfName NonStruct = Create("NonStruct");
		public static readonly PdfName NoOp = Create("NoOp");
		public static readonly PdfName Normal = Create("Normal");
		public static readonly PdfName Not = Create("Not");
		public static readonly PdfName NotApproved = Create("NotApproved");
		public static readonly PdfName Note = Create("Note");
		public static readonly PdfName NotForPublicRelease = Create("NotForPublicRelease");
		public static readonly PdfName NS = Create("NS");
		public static readonly PdfName NSO = Create("NSO");
		public static readonly PdfName NumCopies = Create("NumCopies");
		public static readonly PdfName Nums = Create("Nums");
		public static readonly PdfName O = Create("O");
		public static readonly PdfName Obj = Create("Obj");
		public static readonly PdfName OBJR = Create("OBJR");
		public static readonly PdfName ObjStm = Create("ObjStm");
		public static readonly PdfName OC = Create("OC");
		public static readonly PdfName OCG = Create("OCG");
		public static readonly PdfName OCGs = Create("OCGs");
		public static readonly PdfName OCMD = Create("OCMD");
		public static readonly PdfName OCProperties = Create("OCProperties");
		public static readonly PdfName OCSP = Create("OCSP");
		public static readonly PdfName OCSPs = Create("OCSPs");
		public static readonly PdfName OE = Create("OE");
		public static readonly PdfName Off = Create("Off");
		public static readonly PdfName OneColumn = Create("OneColumn");
		public static readonly PdfName OP = Create("OP");
		/// <summary>
		/// op and OP above differ in case, so they are different keys.
		/// </summary>
		public static readonly PdfName op = Create("op");
		public static readonly PdfName Open = Create("Open");
		public static readonly PdfName OpenAction = Create("OpenAction");
		public static readonly PdfName OpenArrow = Create("OpenArrow");
		public static readonly PdfName Operation = Create("Operation");
		public static readonly PdfName OpenType = Create("OpenType");
		public static readonly PdfName OPI = Create("OPI");
		public static readonly PdfName OPM = Create("OPM");
		public static readonly PdfName Opt = Create("Opt");
		public static readonly PdfName Or = Create("Or");
		public static readonly PdfName Order = Create("Order");
		public static readonly PdfName Ordered = Create("Ordered");
		public static readonly PdfName Ordering = Create("Ordering");
		public static readonly PdfName Outlines = Create("Outlines");
		public static readonly PdfName OutputCondition = Create("OutputCondition");
		public static readonly PdfName OutputConditionIdentifier = Create("OutputConditionIdentifier");
		public static readonly PdfName OutputIntent = Create("OutputIntent");
		public static readonly PdfName OutputIntents = Create("OutputIntents");
		public static readonly PdfName Outset = Create("Outset");
		public static readonly PdfName Overlay = Create("Overlay");
		public static readonly PdfName OverlayText = Create("OverlayText");
		public static readonly PdfName P = Create("P");
		public static readonly PdfName PA = Create("PA");
		public static readonly PdfName Padding = Create("Padding");
		public static readonly PdfName Page = Create("Page");
		public static readonly PdfName PageElement = Create("PageElement");
		public static readonly PdfName PageLabels = Create("PageLabels");
		public static readonly PdfName PageLayout = Create("PageLayout");
		public static readonly PdfName PageMode = Create("PageMode");
		public static readonly PdfName PageNum = Create("PageNum");
		public static readonly PdfName Pages = Create("Pages");
		public static readonly PdfName Pagination = Create("Pagination");
		public static readonly PdfName PaintType = Create("PaintType");
		public static readonly PdfName Panose = Create("Panose");
		public static readonly PdfName Paperclip = Create("Paperclip");
		public static readonly PdfName Params = Create("Params");
		public static readonly PdfName Parent = Create("Parent");
		public static readonly PdfName ParentTree = Create("ParentTree");
		public static readonly PdfName ParentTreeNextKey = Create("ParentTreeNextKey");
		public static readonly PdfName Part = Create("Part");
		public static readonly PdfName Path = Create("Path");
		public static readonly PdfName Pattern = Create("Pattern");
		public static readonly PdfName PatternType = Create("PatternType");
		public static readonly PdfName Pause = Create("Pause");
		public static readonly PdfName Perceptual = Create("Perceptual");
		public static readonly PdfName Perms = Create("Perms");
		public static readonly PdfName PieceInfo = Create("PieceInfo");
		public static readonly PdfName PC = Create("PC");
		public static readonly PdfName PCM = Create("PCM");
		/// <summary>
		/// A name's text may start with a digit. The bytes here are '1', '.' and '2', all printable
		/// and outside the delimiter list. Version12Key further down is built by Create from the
		/// same string, so it is equal to this field and produces the same hash input.
		/// </summary>
		public static readonly PdfName Pdf_Version_1_2 = Create("1.2");
		public static readonly PdfName Pdf_Version_1_3 = Create("1.3");
		public static readonly PdfName Pdf_Version_1_4 = Create("1.4");
		public static readonly PdfName Pdf_Version_1_5 = Create("1.5");
		public static readonly PdfName Pdf_Version_1_6 = Create("1.6");
		public static readonly PdfName Pdf_Version_1_7 = Create("1.7");
		public static readonly PdfName PDFDocEncoding = Create("PDFDocEncoding");
		public static readonly PdfName Pg = Create("Pg");
		public static readonly PdfName PI = Create("PI");
		public static readonly PdfName PickTrayByPDFSize = Create("PickTrayByPDFSize");
		public static readonly PdfName Placement = Create("Placement");
		public static readonly PdfName Play = Create("Play");
		public static readonly PdfName PO = Create("PO");
		public static readonly PdfName Polygon = Create("Polygon");
		public static readonly PdfName PolyLine = Create("PolyLine");
		public static readonly PdfName Popup = Create("Popup");
		public static readonly PdfName Position = Create("Position");
		public static readonly PdfName Predictor = Create("Predictor");
		public static readonly PdfName Preferred = Create("Preferred");
		public static readonly PdfName PreserveRB = Create("PreserveRB");
		public static readonly PdfName PresSteps = Create("PresSteps");
		public static readonly PdfName Prev = Create("Prev");
		public static readonly PdfName PrevPage = Create("PrevPage");
		public static readonly PdfName PrimaryText = Create("PrimaryText");
		public static readonly PdfName Print = Create("Print");
		public static readonly PdfName PrintArea = Create("PrintArea");
		public static readonly PdfName PrintClip = Create("PrintClip");
		public static readonly PdfName PrinterMark = Create("PrinterMark");
		public static readonly PdfName PrintPageRange = Create("PrintPageRange");
		public static readonly PdfName PrintScaling = Create("PrintScaling");
		public static readonly PdfName PrintState = Create("PrintState");
		public static readonly PdfName Private = Create("Private");
		public static readonly PdfName ProcSet = Create("ProcSet");
		public static readonly PdfName Producer = Create("Producer");
		public static readonly PdfName PronunciationLexicon = Create("PronunciationLexicon");
		public static readonly PdfName Prop_Build = Create("Prop_Build");
		public static readonly PdfName Properties = Create("Properties");
		public static readonly PdfName PS = Create("PS");
		public static readonly PdfName Pushpin = Create("Pushpin");
		public static readonly PdfName PV = Create("PV");
		public static readonly PdfName PZ = Create("PZ");
		public static readonly PdfName Q = Create("Q");
		public static readonly PdfName Quote = Create("Quote");
		public static readonly PdfName QuadPoints = Create("QuadPoints");
		/// <summary>
		/// r and R below are distinct one-byte names. R also differs from RKey, which is plain.
		/// </summary>
		public static readonly PdfName r = Create("r");
		public static readonly PdfName R = Create("R");
		public static readonly PdfName R2L = Create("R2L");
		public static readonly PdfName Range = Create("Range");
		public static readonly PdfName Raw = Create("Raw");
		public static readonly PdfName RB = Create("RB");
		public static readonly PdfName RBGroups = Create("RBGroups");
		public static readonly PdfName RC = Create("RC");
		public static readonly PdfName RClosedArrow = Create("RClosedArrow");
		public static readonly PdfName RD = Create("RD");
		public static readonly PdfName Reason = Create("Reason");
		public static readonly PdfName Recipients = Create("Recipients");
		public static readonly PdfName Rect = Create("Rect");
		public static readonly PdfName Redact = Create("Redact");
		public static readonly PdfName Redaction = Create("Redaction");
		public static readonly PdfName Reference = Create("Reference");
		public static readonly PdfName Registry = Create("Registry");
		public static readonly PdfName RegistryName = Create("RegistryName");
		public static readonly PdfName RelativeColorimetric = Create("RelativeColorimetric");
		public static readonly PdfName Rendition = Create("Rendition");
		public static readonly PdfName Renditions = Create("Renditions");
		public static readonly PdfName Repeat = Create("Repeat");
		public static readonly PdfName ResetForm = Create("ResetForm");
		public static readonly PdfName Resume = Create("Resume");
		public static readonly PdfName Requirement = Create("Requirement");
		public static readonly PdfName Requirements = Create("Requirements");
		public static readonly PdfName Resources = Create("Resources");
		public static readonly PdfName ReversedChars = Create("ReversedChars");
		public static readonly PdfName Phoneme = Create("Phoneme");
		public static readonly PdfName PhoneticAlphabet = Create("PhoneticAlphabet");
		public static readonly PdfName Ref = Create("Ref");
		public static readonly PdfName REx = Create("REx");
		public static readonly PdfName RGB = Create("RGB");
		public static readonly PdfName RI = Create("RI");
		public static readonly PdfName RF = Create("RF");
		public static readonly PdfName RichMedia = Create("RichMedia");
		public static readonly PdfName RichMediaExecute = Create("RichMediaExecute");
		public static readonly PdfName Ridge = Create("Ridge");
		public static readonly PdfName RL = Create("RL");
		public static readonly PdfName RO = Create("RO");
		public static readonly PdfName RoleMap = Create("RoleMap");
		public static readonly PdfName RoleMapNS = Create("RoleMapNS");
		public static readonly PdfName ROpenArrow = Create("ROpenArrow");
		public static readonly PdfName Root = Create("Root");
		public static readonly PdfName Rotate = Create("Rotate");
		public static readonly PdfName Row = Create("Row");
		public static readonly PdfName Rows = Create("Rows");
		public static readonly PdfName RowSpan = Create("RowSpan");
		public static readonly PdfName RP = Create("RP");
		public static readonly PdfName RT = Create("RT");
		public static readonly PdfName Ruby = Create("Ruby");
		public static readonly PdfName RubyAlign = Create("RubyAlign");
		public static readonly PdfName RubyPosition = Create("RubyPosition");
		public static readonly PdfName RunLengthDecode = Create("RunLengthDecode");
		public static readonly PdfName RV = Create("RV");
		/// <summary>
		/// Declaration order in this list has no effect on equality or lookup; it only sets the
		/// order in which the initialisers run.
		/// </summary>
		public static readonly PdfName Stream = Create("Stream");
		public static readonly PdfName S = Create("S");
		public static readonly PdfName SA = Create("SA");
		public static readonly PdfName Saturation = Create("Saturation");
		public static readonly PdfName Schema = Create("Schema");
		public static readonly PdfName Scope = Create("Scope");
		public static readonly PdfName Screen = Create("Screen");
		public static readonly PdfName SD = Create("SD");
		public static readonly PdfName SecondaryText = Create("SecondaryText");
		public static readonly PdfName Sect = Create("Sect");
		public static readonly PdfName Separation = Create("Separation");
		public static readonly PdfName SeparationColorNames = Create("SeparationColorNames");
		public static readonly PdfName SeparationInfo = Create("SeparationInfo");
		public static readonly PdfName Shading = Create("Shading");
		public static readonly PdfName ShadingType = Create("ShadingType");
		public static readonly PdfName SetOCGState = Create("SetOCGState");
		public static readonly PdfName SetState = Create("SetState");
		public static readonly PdfName SHA1 = Create("SHA1");
		public static readonly PdfName Short = Create("Short");
		public static readonly PdfName Sig = Create("Sig");
		public static readonly PdfName SigFieldLock = Create("SigFieldLock");
		public static readonly PdfName SigFlags = Create("SigFlags");
		public static readonly PdfName Signed = Create("Signed");
		public static readonly PdfName SigRef = Create("SigRef");
		public static readonly PdfName Simplex = Create("Simplex");
		public static readonly PdfName SinglePage = Create("SinglePage");
		public static readonly PdfName Size = Create("Size");
		public static readonly PdfName Slash = Create("Slash");
		public static readonly PdfName SM = Create("SM");
		public static readonly PdfName SMask = Create("SMask");
		public static readonly PdfName SMaskInData = Create("SMaskInData");
		public static readonly PdfName SoftLight = Create("SoftLight");
		public static readonly PdfName Sold = Create("Sold");
		public static readonly PdfName Solid = Create("Solid");
		public static readonly PdfName Sort = Create("Sort");
		public static readonly PdfName Sound = Create("Sound");
		public static readonly PdfName Source = Create("Source");
		public static readonly PdfName Span = Create("Span");
		public static readonly PdfName SpaceBefore = Create("SpaceBefore");
		public static readonly PdfName SpaceAfter = Create("SpaceAfter");
		public static readonly PdfName Split = Create("Split");
		public static readonly PdfName Square = Create("Square");
		public static readonly PdfName Squiggly = Create("Squiggly");
		public static readonly PdfName St = Create("St");
		public static readonly PdfName Stamp = Create("Stamp");
		public static readonly PdfName StampImage = Create("StampImage");
		public static readonly PdfName StampSnapshot = Create("StampSnapshot");
		public static readonly PdfName Standard = Create("Standard");
		public static readonly PdfName StandardEncoding = Create("StandardEncoding");
		public static readonly PdfName Start = Create("Start");
		public static readonly PdfName StartIndent = Create("StartIndent");
		public static readonly PdfName State = Create("State");
		public static readonly PdfName StateModel = Create("StateModel");
		public static readonly PdfName StdCF = Create("StdCF");
		public static readonly PdfName StemV = Create("StemV");
		public static readonly PdfName StemH = Create("StemH");
		public static readonly PdfName Stop = Create("Stop");
		public static readonly PdfName Stm = Create("Stm");
		public static readonly PdfName StmF = Create("StmF");
		public static readonly PdfName StrF = Create("StrF");
		public static readonly PdfName StrikeOut = Create("StrikeOut");
		public static readonly PdfName Strong = Create("Strong");
		public static readonly PdfName StructElem = Create("StructElem");
		public static readonly PdfName StructParent = Create("StructParent");
		public static readonly PdfName StructParents = Create("StructParents");
		public static readonly PdfName StructTreeRoot = Create("StructTreeRoot");
		public static readonly PdfName Style = Create("Style");
		public static readonly PdfName Sub = Create("Sub");
		public static readonly PdfName SubFilter = Create("SubFilter");
		public static readonly PdfName Subj = Create("Subj");
		public static readonly PdfName Subject = Create("Subject");
		public static readonly PdfName SubmitForm = Create("SubmitForm");
		public static readonly PdfName Subtype = Create("Subtype");
		public static readonly PdfName Subtype2 = Create("Subtype2");
		public static readonly PdfName Supplement = Create("Supplement");
		public static readonly PdfName SW = Create("SW");
		public static readonly PdfName Sy = Create("Sy");
		public static readonly PdfName Symbol = Create("Symbol");
		public static readonly PdfName Synchronous = Create("Synchronous");
		public static readonly PdfName T = Create("T");
		public static readonly PdfName Tag = Create("Tag");
		public static readonly PdfName TBorderStyle = Create("TBorderStyle");
		public static readonly PdfName TA = Create("TA");
		public static readonly PdfName Table = Create("Table");
		public static readonly PdfName Tabs = Create("Tabs");
		public static readonly PdfName TBody = Create("TBody");
		public static readonly PdfName TD = Create("TD");
		public static readonly PdfName Templates = Create("Templates");
		public static readonly PdfName Text = Create("Text");
		public static readonly PdfName TextAlign = Create("TextAlign");
		public static readonly PdfName TextDecorationColor = Create("TextDecorationColor");
		public static readonly PdfName TextDecorationThickness = Create("TextDecorationThickness");
		public static readonly PdfName TextDecorationType = Create("TextDecorationType");
		public static readonly PdfName TextIndent = Create("TextIndent");
		public static readonly PdfName Thread = Create("Thread");
		public static readonly PdfName TF = Create("TF");
		public static readonly PdfName TFoot = Create("TFoot");
		public static readonly PdfName TH = Create("TH");
		public static readonly PdfName THead = Create("THead");
		public static readonly PdfName Thumb = Create("Thumb");
		public static readonly PdfName TI = Create("TI");
		public static readonly PdfName TilingType = Create("TilingType");
		public static readonly PdfName Title = Create("Title");
		public static readonly PdfName TPadding = Create("TPadding");
		public static readonly PdfName TrimBox = Create("TrimBox");
		public static readonly PdfName TK = Create("TK");
		public static readonly PdfName TM = Create("TM");
		public static readonly PdfName TOC = Create("TOC");
		public static readonly PdfName TOCI = Create("TOCI");
		public static readonly PdfName TP = Create("TP");
		public static readonly PdfName Toggle = Create("Toggle");
		public static readonly PdfName Top = Create("Top");
		public static readonly PdfName TopSecret = Create("TopSecret");
		public static readonly PdfName ToUnicode = Create("ToUnicode");
		public static readonly PdfName TR = Create("TR");
		public static readonly PdfName TR2 = Create("TR2");
		public static readonly PdfName Trans = Create("Trans");
		public static readonly PdfName TransformMethod = Create("TransformMethod");
		public static readonly PdfName TransformParams = Create("TransformParams");
		public static readonly PdfName Transparency = Create("Transparency");
		public static readonly PdfName TrapNet = Create("TrapNet");
		public static readonly PdfName Trapped = Create("Trapped");
		public static readonly PdfName TrapRegions = Create("TrapRegions");
		public static readonly PdfName TrapStyles = Create("TrapStyles");
		public static readonly PdfName Tree = Create("Tree");
		/// <summary>
		/// Slash-prefixed like False, so it prints as /true and is a name object, not the boolean
		/// keyword. TrueKey below is plain and is never equal to it.
		/// </summary>
		public static readonly PdfName True = Create("true");
		public static readonly PdfName TrueType = Create("TrueType");
		public static readonly PdfName TU = Create("TU");
		public static readonly PdfName TwoColumnLeft = Create("TwoColumnLeft");
		public static readonly PdfName TwoColumnRight = Create("TwoColumnRight");
		public static readonly PdfName TwoPageLeft = Create("TwoPageLeft");
		public static readonly PdfName TwoPageRight = Create("TwoPageRight");
		public static readonly PdfName Tx = Create("Tx");
		public static readonly PdfName Type = Create("Type");
		public static readonly PdfName Type0 = Create("Type0");
		public static readonly PdfName Type1 = Create("Type1");
		public static readonly PdfName Type3 = Create("Type3");
		public static readonly PdfName U = Create("U");
		public static readonly PdfName UCR = Create("UCR");
		public static readonly PdfName UR3 = Create("UR3");
		public static readonly PdfName V = Create("V");
		public static readonly PdfName UCR2 = Create("UCR2");
		public static readonly PdfName UE = Create("UE");
		public static readonly PdfName UF = Create("UF");
		public static readonly PdfName Underline = Create("Underline");
		public static readonly PdfName Unix = Create("Unix");
		public static readonly PdfName Unordered = Create("Unordered");
		public static readonly PdfName Unspecified = Create("Unspecified");
		public static readonly PdfName UpperAlpha = Create("UpperAlpha");
		public static readonly PdfName UpperRoman = Create("UpperRoman");
		public static readonly PdfName URI = Create("URI");
		public static readonly PdfName URL = Create("URL");
		/// <summary>
		/// The identifier is all capitals, but the stored text is "URLs". Create("URLS") would
		/// produce different bytes and not match.
		/// </summary>
		public static readonly PdfName URLS = Create("URLs");
		public static readonly PdfName Usage = Create("Usage");
		public static readonly PdfName UseAttachments = Create("UseAttachments");
		public static readonly PdfName UseBlackPtComp = Create("UseBlackPtComp");
		public static readonly PdfName UseNone = Create("UseNone");
		public static readonly PdfName UseOC = Create("UseOC");
		public static readonly PdfName UseOutlines = Create("UseOutlines");
		public static readonly PdfName UseThumbs = Create("UseThumbs");
		public static readonly PdfName User = Create("User");
		public static readonly PdfName UserProperties = Create("UserProperties");
		public static readonly PdfName UserUnit = Create("UserUnit");
		public static readonly PdfName V2 = Create("V2");
		public static readonly PdfName VE = Create("VE");
		public static readonly PdfName Version = Create("Version");
		public static readonly PdfName Vertices = Create("Vertices");
		public static readonly PdfName VerticesPerRow = Create("VerticesPerRow");
		public static readonly PdfName View = Create("View");
		public static readonly PdfName ViewArea = Create("ViewArea");
		public static readonly PdfName ViewerPreferences = Create("ViewerPreferences");
		public static readonly PdfName ViewClip = Create("ViewClip");
		public static readonly PdfName ViewState = Create("ViewState");
		public static readonly PdfName VisiblePages = Create("VisiblePages");
		public static readonly PdfName Volatile = Create("Volatile");
		public static readonly PdfName Volume = Create("Volume");
		public static readonly PdfName VP = Create("VP");
		public static readonly PdfName VRI = Create("VRI");
		public static readonly PdfName W = Create("W");
		public static readonly PdfName W2 = Create("W2");
		public static readonly PdfName Warichu = Create("Warichu");
		public static readonly PdfName Watermark = Create("Watermark");
		public static readonly PdfName WC = Create("WC");
		public static readonly PdfName WhitePoint = Create("WhitePoint");
		public static readonly PdfName Width = Create("Width");
		public static readonly PdfName Widths = Create("Widths");
		public static readonly PdfName Widget = Create("Widget");
		public static readonly PdfName Win = Create("Win");
		public static readonly PdfName WinAnsiEncoding = Create("WinAnsiEncoding");
		public static readonly PdfName WritingMode = Create("WritingMode");
		public static readonly PdfName WP = Create("WP");
		public static readonly PdfName WS = Create("WS");
		public static readonly PdfName WT = Create("WT");
		public static readonly PdfName X = Create("X");
		/// <summary>
		/// The hyphen is stored as is and, like all printable non-delimiter bytes, is written
		/// through u.
		/// </summary>
		public static readonly PdfName x_sampa = Create("x-sampa");
		public static readonly PdfName XFA = Create("XFA");
		public static readonly PdfName XML = Create("XML");
		public static readonly PdfName XObject = Create("XObject");
		public static readonly PdfName XHeight = Create("XHeight");
		public static readonly PdfName XRef = Create("XRef");
		public static readonly PdfName XRefStm = Create("XRefStm");
		public static readonly PdfName XStep = Create("XStep");
		public static readonly PdfName XYZ = Create("XYZ");
		public static readonly PdfName YStep = Create("YStep");
		public static readonly PdfName Yes = Create("Yes");
		public static readonly PdfName ZapfDingbats = Create("ZapfDingbats");
		/// <summary>
		/// Hyphens in the text became underscores in the identifier; the bytes are "zh-Latn-pinyin"
		/// exactly.
		/// </summary>
		public static readonly PdfName zh_Latn_pinyin = Create("zh-Latn-pinyin");
		public static readonly PdfName zh_Latn_wadegile = Create("zh-Latn-wadegile");
		public static readonly PdfName Zoom = Create("Zoom");

		// --- Fields for internal use only (not part of public API) ---
		internal static readonly PdfName CCITTFaxDecodeKey = Create("CCITTFaxDecode");
		/// <summary>
		/// Built by Create like the public DCTDecode, and the field before it like CCITTFaxDecode.
		/// Each internal field is a separate instance but has the same bytes and flavour as its
		/// public twin, so the two are equal and either one finds the same dictionary entry.
		/// </summary>
		internal static readonly PdfName DCTDecodeKey = Create("DCTDecode");
		// Version short-tokens (PDF 1.2-1.7)
		internal static readonly PdfName Version12Key = Create("1.2");
		/// <summary>
		/// Same text and flavour as Pdf_Version_1_3, so Equals treats these two fields as one name;
		/// the same pairing holds for the other version keys in this group.
		/// </summary>
		internal static readonly PdfName Version13Key = Create("1.3");
		internal static readonly PdfName Version14Key = Create("1.4");
		internal static readonly PdfName Version15Key = Create("1.5");
		internal static readonly PdfName Version16Key = Create("1.6");
		internal static readonly PdfName Version17Key = Create("1.7");
		/// <summary>
		/// Slash-prefixed because it uses Create, unlike the keys below it.
		/// </summary>
		internal static readonly PdfName PdfKey = Create("PDF");
		/// <summary>
		/// From here on the keys use FromPlainBytes with bytes from PdfEncoding.PDFDoc, so they are
		/// plain names. DKey prints as D with no slash and never equals the public D, because
		/// Equals requires the same IsPlain result before it compares any bytes. Code that must
		/// match a dictionary key read as /D has to use D, not DKey.
		/// </summary>
		internal static readonly PdfName DKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("D"));
		internal static readonly PdfName SKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("S"));
		internal static readonly PdfName RKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("R"));
		internal static readonly PdfName QKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Q"));
		internal static readonly PdfName CKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("C"));
		internal static readonly PdfName LKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("L"));
		internal static readonly PdfName OKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("O"));
		internal static readonly PdfName NKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("N"));
		internal static readonly PdfName TKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("T"));
		internal static readonly PdfName TRKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("TR"));
		internal static readonly PdfName TrueKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("true"));
		internal static readonly PdfName TrueKey2 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("true"));
		internal static readonly PdfName FalseKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("false"));
		/// <summary>
		/// The colon is printable and not in the delimiter list, so when written all five bytes of
		/// "http:" go through u with no prefix.
		/// </summary>
		internal static readonly PdfName HttpKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("http:"));
		internal static readonly PdfName QKey2 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Q"));
		internal static readonly PdfName ZKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Z"));
		internal static readonly PdfName LowerBKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("b"));
		internal static readonly PdfName WKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("W"));
		/// <summary>
		/// The colour names in this run, Cyan through Orange, are plain names. They print without a
		/// slash and do not match slash names created from the same words.
		/// </summary>
		internal static readonly PdfName CyanKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Cyan"));
		internal static readonly PdfName MagentaKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Magenta"));
		internal static readonly PdfName YellowKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Yellow"));
		internal static readonly PdfName BlackKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Black"));
		internal static readonly PdfName OrangeKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Orange"));
		internal static readonly PdfName SKey2 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("S"));
		internal static readonly PdfName CodeKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Code"));
		internal static readonly PdfName FKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("F"));
		internal static readonly PdfName BBoxKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("BBox"));
		internal static readonly PdfName BKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("B"));
		internal static readonly PdfName BGKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("BG"));
		internal static readonly PdfName BRKKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("BRK"));
		internal static readonly PdfName FLKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("FL"));
		internal static readonly PdfName WKey2 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("W"));
		/// <summary>
		/// Ft here differs from the public FT in the case of its second byte and in flavour, so
		/// neither check in Equals would pass.
		/// </summary>
		internal static readonly PdfName FtKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Ft"));
		internal static readonly PdfName SKey3 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("S"));
		internal static readonly PdfName SMKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("SM"));
		internal static readonly PdfName FBKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("FB"));
		internal static readonly PdfName FfKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Ff"));
		internal static readonly PdfName FoKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Fo"));
		internal static readonly PdfName FlKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Fl"));
		internal static readonly PdfName FLKey2 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("FL"));
		internal static readonly PdfName FEKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("FE"));
		internal static readonly PdfName FWKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("FW"));
		internal static readonly PdfName FnKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Fn"));
		internal static readonly PdfName TDKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("TD"));
		internal static readonly PdfName FGKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("FG"));
		internal static readonly PdfName FRKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("FR"));
		internal static readonly PdfName C0Key = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("C0"));
		internal static readonly PdfName C1Key = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("C1"));
		/// <summary>
		/// Plain, so it is not equal to the public ZapfDingbats, which was built by Create with the
		/// same text.
		/// </summary>
		internal static readonly PdfName ZapfDingbatsKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("ZapfDingbats"));
		internal static readonly PdfName MatrixKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Matrix"));
		internal static readonly PdfName MetadataKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Metadata"));
		internal static readonly PdfName CFKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("CF"));
		/// <summary>
		/// CfKey and CFKey differ only in the case of the second byte, which is enough for Equals
		/// to tell them apart.
		/// </summary>
		internal static readonly PdfName CfKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Cf"));
		internal static readonly PdfName MKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("M"));
		internal static readonly PdfName GrollKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Groll"));
		internal static readonly PdfName TimesNewRomanKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("TimesNewRoman"));
		/// <summary>
		/// Plain, unlike the public Resources; a lookup of a /Resources key needs the public field,
		/// not this one.
		/// </summary>
		internal static readonly PdfName ResourcesKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Resources"));
		/// <summary>
		/// The text here is a single word with no delimiter bytes, so WriteTo emits every byte
		/// through u.
		/// </summary>
		internal static readonly PdfName ResourceDictionaryKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("ResourceDictionary"));
		internal static readonly PdfName CSKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("CS"));
		internal static readonly PdfName LZWKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("LZW"));
		internal static readonly PdfName RunLengthKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("RunLength"));
		internal static readonly PdfName RoundKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Round"));
		internal static readonly PdfName RLKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("RL"));
		internal static readonly PdfName DoubleKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Double"));
		internal static readonly PdfName GKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("G"));
		/// <summary>
		/// Plain counterpart of the public Filter; the flavour difference makes the two unequal.
		/// </summary>
		internal static readonly PdfName FilterKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Filter"));
		/// <summary>
		/// DecimKey's bytes are a prefix of DecimalKey's. SequenceEqual also requires equal length,
		/// so the two are never equal.
		/// </summary>
		internal static readonly PdfName DecimKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Decim"));
		internal static readonly PdfName DecimalKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Decimal"));
		internal static readonly PdfName KKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("K"));
		internal static readonly PdfName ZapfDingbatsKey2 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("ZapfDingbats"));
		internal static readonly PdfName TransparencyKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Transparency"));
		internal static readonly PdfName TrimBoxKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("TrimBox"));
		/// <summary>
		/// Plain, so it differs from the slash-prefixed public ID even though both hold the text
		/// ID.
		/// </summary>
		internal static readonly PdfName IDKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("ID"));
		internal static readonly PdfName StartKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Start"));
		internal static readonly PdfName StemVKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("StemV"));
		internal static readonly PdfName StKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("St"));
		internal static readonly PdfName DPKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("DP"));
		internal static readonly PdfName SquareKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Square"));
		internal static readonly PdfName SyKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Sy"));
		/// <summary>
		/// Plain, unlike the public Size, and so a separate key.
		/// </summary>
		internal static readonly PdfName SizeKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Size"));
		internal static readonly PdfName SquareKey2 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Square"));
		internal static readonly PdfName SquigglyKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Squiggly"));
		internal static readonly PdfName SKey4 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("S"));
		internal static readonly PdfName StampKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Stamp"));
		internal static readonly PdfName SymbolKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Symbol"));
		internal static readonly PdfName SDKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("SD"));
		internal static readonly PdfName SectKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Sect"));
		internal static readonly PdfName SAKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("SA"));
		internal static readonly PdfName SquareKey3 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Square"));
		internal static readonly PdfName StampKey2 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Stamp"));
		internal static readonly PdfName SKey5 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("S"));
		internal static readonly PdfName StKey2 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("St"));
		internal static readonly PdfName SquareKey4 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Square"));
		internal static readonly PdfName SLKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("SL"));
		internal static readonly PdfName SquareKey5 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Square"));
		internal static readonly PdfName SiKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Si"));
		internal static readonly PdfName SignKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Sign"));
		internal static readonly PdfName SquareKey6 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Square"));
		internal static readonly PdfName SKey6 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("S"));
		internal static readonly PdfName SpecialKey = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Special"));
		internal static readonly PdfName SpecialKey2 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Special"));
		internal static readonly PdfName SquareKey7 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Square"));
		internal static readonly PdfName SquareKey8 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Square"));
		internal static readonly PdfName MKey2 = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("M"));

		// --- Keywords and content stream operators (plain names, written without '/') ---
		// Path painting and construction operators
		internal static readonly PdfName w = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("q"));
		/// <summary>
		/// Each operator below is a plain name, so WriteTo emits only its bytes, with no '/'.
		/// ToString returns the bare token: q for w on the line above, and Q for this field.
		/// </summary>
		internal static readonly PdfName f = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Q"));
		internal static readonly PdfName z = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("cm"));
		internal static readonly PdfName l = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("m"));
		internal static readonly PdfName o = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("l"));
		internal static readonly PdfName ZA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("c"));
		internal static readonly PdfName uA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("v"));
		internal static readonly PdfName yA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("y"));
		internal static readonly PdfName UA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("h"));
		/// <summary>
		/// A two-byte operator. Both bytes are printable non-delimiters, so the whole token goes
		/// through u.
		/// </summary>
		internal static readonly PdfName bA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("re"));
		/// <summary>
		/// Holds the same text as the public S but is plain, so the two never compare equal. An
		/// operator token and a /S key stay apart in any hash table keyed by PdfName.
		/// </summary>
		internal static readonly PdfName tA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("S"));
		internal static readonly PdfName MA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("s"));
		internal static readonly PdfName j = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("f"));
		internal static readonly PdfName eA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("F"));
		internal static readonly PdfName dA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("W"));
		/// <summary>
		/// '*' is not in the delimiter list of WriteTo, so W* and the other starred operators here
		/// are emitted byte for byte through u.
		/// </summary>
		internal static readonly PdfName xA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("W*"));
		internal static readonly PdfName mA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("f*"));
		internal static readonly PdfName kA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("B"));
		internal static readonly PdfName pA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("B*"));
		internal static readonly PdfName OA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("b"));
		internal static readonly PdfName IA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("b*"));
		internal static readonly PdfName h = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("n"));
		// Graphics state operators
		internal static readonly PdfName YA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("w"));
		internal static readonly PdfName sA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("J"));
		internal static readonly PdfName wA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("j"));
		internal static readonly PdfName RA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("M"));
		internal static readonly PdfName FA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("d"));
		/// <summary>
		/// Two lowercase bytes; compared case-sensitively like every other name.
		/// </summary>
		internal static readonly PdfName VA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("ri"));
		internal static readonly PdfName fA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("i"));
		internal static readonly PdfName LA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("gs"));
		// Text operators
		internal static readonly PdfName EA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("BT"));
		internal static readonly PdfName vA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("ET"));
		internal static readonly PdfName HA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Tc"));
		internal static readonly PdfName qA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Tw"));
		internal static readonly PdfName cA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Tz"));
		internal static readonly PdfName XA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("TL"));
		internal static readonly PdfName GA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Tf"));
		internal static readonly PdfName KA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Tr"));
		internal static readonly PdfName JA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Ts"));
		internal static readonly PdfName gA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Td"));
		internal static readonly PdfName nA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("TD"));
		internal static readonly PdfName QA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Tm"));
		internal static readonly PdfName rA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("T*"));
		internal static readonly PdfName hA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Tj"));
		/// <summary>
		/// A single apostrophe, byte 39, which is printable and not in the delimiter list, so it is
		/// written through u unchanged.
		/// </summary>
		internal static readonly PdfName iA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("'"));
		/// <summary>
		/// A single double-quote byte, 34, also printable and not a listed delimiter, so it goes
		/// through u like the apostrophe above.
		/// </summary>
		internal static readonly PdfName WA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("\""));
		internal static readonly PdfName jA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("TJ"));
		// Colour operators
		internal static readonly PdfName aA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("CS"));
		/// <summary>
		/// cs here and CS on the line above differ only in case, which is enough for them to be
		/// different names.
		/// </summary>
		internal static readonly PdfName zA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("cs"));
		internal static readonly PdfName BA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("SC"));
		internal static readonly PdfName lA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("SCN"));
		internal static readonly PdfName oA = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("sc"));
		internal static readonly PdfName Zh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("scn"));
		/// <summary>
		/// G here and g on the next line are distinct one-byte names.
		/// </summary>
		internal static readonly PdfName uh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("G"));
		internal static readonly PdfName yh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("g"));
		internal static readonly PdfName Uh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("RG"));
		internal static readonly PdfName bh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("rg"));
		internal static readonly PdfName Dh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("K"));
		internal static readonly PdfName th = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("k"));
		// Shading, image, XObject and marked-content operators
		internal static readonly PdfName Mh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("sh"));
		internal static readonly PdfName eh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("BI"));
		internal static readonly PdfName mh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("ID"));
		internal static readonly PdfName kh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("EI"));
		internal static readonly PdfName ph = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("Do"));
		internal static readonly PdfName Oh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("MP"));
		internal static readonly PdfName Ih = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("DP"));
		internal static readonly PdfName dh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("BMC"));
		internal static readonly PdfName xh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("BDC"));
		/// <summary>
		/// Three-letter operators such as BMC, BDC and EMC are still single plain names; their
		/// length changes nothing in equality or writing.
		/// </summary>
		internal static readonly PdfName Eh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("EMC"));
		// Compatibility section operators, recognised and ignored
		internal static readonly PdfName Hh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("BX"));
		/// <summary>
		/// Like BX above, this is an ordinary plain name; it prints as EX.
		/// </summary>
		internal static readonly PdfName qh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("EX"));
		// CMap keywords
		internal static readonly PdfName ch = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("begincmap"));
		/// <summary>
		/// The CMap keywords are plain names with lowercase multi-letter text. Every byte is a
		/// letter, so WriteTo sends each one through u.
		/// </summary>
		internal static readonly PdfName Ah = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("endcmap"));
		internal static readonly PdfName gh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("beginbfchar"));
		internal static readonly PdfName nh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("endbfchar"));
		internal static readonly PdfName Qh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("beginbfrange"));
		internal static readonly PdfName rh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("endbfrange"));
		internal static readonly PdfName hh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("begincidchar"));
		internal static readonly PdfName jh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("endcidchar"));
		internal static readonly PdfName ih = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("begincidrange"));
		/// <summary>
		/// Ends the CMap keyword group. Like the others it is a plain name and is written without a
		/// prefix.
		/// </summary>
		internal static readonly PdfName Wh = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("endcidrange"));
		// File structure keywords
		internal static readonly PdfName ObjKeyword = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("obj"));
		internal static readonly PdfName d = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("obj"));
		/// <summary>
		/// The file structure keywords are plain names too, so they are written bare, as keywords
		/// rather than as /names.
		/// </summary>
		internal static readonly PdfName EndObjKeyword = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("endobj"));
		/// <summary>
		/// Holds the text stream; ToString returns "stream" with no slash.
		/// </summary>
		internal static readonly PdfName J = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("stream"));
		internal static readonly PdfName g = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("endstream"));
		/// <summary>
		/// Lowercase xref here differs from the public XRef in both case and flavour, so the two
		/// are separate keys.
		/// </summary>
		internal static readonly PdfName XRefKeyword = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("xref"));
		internal static readonly PdfName FreeKeyword = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("f"));
		internal static readonly PdfName InUseKeyword = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("n"));
		internal static readonly PdfName TrailerKeyword = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("trailer"));
		/// <summary>
		/// Nine letters, all printable non-delimiters, so every byte goes through u when written.
		/// </summary>
		internal static readonly PdfName StartXRefKeyword = FromPlainBytes(PdfEncoding.PDFDoc.GetBytes("startxref"));
		/// <summary>
		/// The key C: the colour entry of an annotation, and the custom view of a portfolio.
		/// </summary>
		internal static readonly PdfName dcb = Create("C");

		/// <summary>
		/// Sealed, so neither nested subclass can report a different type; every PdfName, plain or
		/// slash-prefixed, answers Name.
		/// </summary>
		public sealed override PdfBasicObjectType ObjectType => PdfBasicObjectType.Name;

		[System.Runtime.CompilerServices.SpecialName]
		internal override bool IsRaw()
		{
			// Names of both flavours answer false here, since neither nested subclass overrides
			// this method.
			return false;
		}

		/// <summary>
		/// Checks three things in order: a null argument gives false, then both names must share
		/// the flavour from IsPlain, then the byte arrays must have the same length and the same
		/// bytes in order. Example: Create("Type") and PdfName.Type are different instances with
		/// the same UTF-8 bytes and both slash-prefixed, so they are equal. PdfName.D and DKey fail
		/// the flavour check and are unequal without any byte comparison.
		/// </summary>
		public bool Equals(PdfName other)
		{
			return other != null && this.IsPlain() == other.IsPlain() && this.m_value.SequenceEqual(other.m_value);
		}

		public override bool Equals(object obj)
		{
			// The as-cast turns any argument that is not a PdfName, including null, into null,
			// which the typed overload rejects. So comparing a name with a string of the same text
			// returns false.
			return this.Equals(obj as PdfName);
		}

		public override int GetHashCode()
		{
			// The fold is seeded with the hash of the flavour flag; Boolean.GetHashCode gives 1
			// for true and 0 for false. Then each byte, in order, is passed with the running value
			// to IntArrayHasher.Z as a two-element array, and the final value is cached. Example:
			// for PdfName.A, a slash name with the single byte 65, the result is Z({0, 65}); a
			// plain name holding the same byte yields Z({1, 65}). Equal names make the same
			// sequence of calls with the same inputs.
			if (!_hash.HasValue)
				_hash = m_value.Aggregate(IsPlain().GetHashCode(), (h, b) => IntArrayHasher.Z(new int[] { h, b }));

			// Inside the lambda above, h and b are its own parameters and hide the static field h
			// declared among the operators. Renaming a parameter would silently bind the lambda to
			// that field instead.
			return _hash.Value;
		}

		public sealed override string ToString()
		{
			// Adds "/" for slash-prefixed names and nothing for plain ones, then appends the UTF-8
			// text from ToText. Examples: PdfName.Type gives "/Type", bA gives "re". Unlike
			// WriteTo, nothing is done per byte, so Create("a b").ToString() is "/a b" with a
			// literal space.
			return (IsPlain() ? string.Empty : "/") + ToText();
		}

		public string ToText()
		{
			// Decodes the stored bytes as UTF-8 and leaves out any prefix. For names made by
			// Create this returns the original string, for example "Identity-H" for IdentityH.
			return System.Text.Encoding.UTF8.GetString(m_value);
		}

		//-------------------- Internal methods ---------------------

		internal byte[] GetBytes()
		{
			// Returns the stored array itself, not a copy, so callers must not write into it.
			// Equals would then see the new bytes, while the hash cached by GetHashCode would stay
			// as it was.
			return m_value;
		}

		/// <summary>
		/// Walks the bytes in order and hands each one to the sink through either u or gpf. It
		/// writes no prefix itself, which is why PlainName inherits it unchanged and
		/// SlashPrefixedName writes '/' first and then calls it.
		/// </summary>
		internal override void WriteTo(ByteSink buff)
		{
			// The loop variable is an int. Each byte widens to 0..255, and the char casts in the
			// case labels compare against those values directly.
			foreach (int @byte in m_value)
			{
				switch (@byte)
				{
					// Space, '#', '%', the parentheses, '/', the angle brackets, the square
					// brackets and the braces are all printable, but they are routed to gpf, the
					// same call used for bytes outside the printable range. Because these cases
					// come first, the range test in default never sees them. Example: the bytes of
					// "a(b" go out as u('a'), gpf('('), u('b').
					case (byte)' ':
					case (byte)'#':
					case (byte)'%':
					case (byte)'(':
					case (byte)')':
					case (byte)'/':
					case (byte)'<':
					case (byte)'>':
					case (byte)'[':
					case (byte)']':
					case (byte)'{':
					case (byte)'}':
						buff.gpf(@byte);
						break;

					default:
						// Only bytes 33 to 126 reach u here, since 32 (space) was caught above.
						// Control bytes 0 to 31, byte 127 and every byte from 128 up go through
						// gpf. That includes each byte of a UTF-8 multi-byte character from
						// Create: Create("é") holds 195 and 169, both above 126, so both go
						// through gpf.
						if (@byte >= 32 && @byte <= 126)
							buff.u(@byte);
						else
							buff.gpf(@byte);
						break;
				}
			}
		}

		//-------------------- Static Methods --------------------

		internal static PdfName FromSlashBytes(byte[] bytes)
		{

			// Stores the array as given, without copying or checking it, in a new
			// SlashPrefixedName. Callers must pass a non-null array, because Equals, GetHashCode,
			// ToText and WriteTo read m_value without a null check. Create is the public route to
			// this method, and Empty calls it directly.
			return new SlashPrefixedName { m_value = bytes };
		}

		/// <summary>
		/// The slash flavour. Its only changes from the base are writing the '/' prefix and
		/// answering false from IsPlain, so equality, hashing and ToString all treat its instances
		/// as slash names.
		/// </summary>
		private sealed class SlashPrefixedName : PdfName
		{
			internal override void WriteTo(ByteSink buff)
			{
				// The prefix goes through u directly, unlike a '/' byte inside the name, which
				// base.WriteTo routes to gpf. It has to be written before the body for the name to
				// start with the slash.
				buff.u((int)'/'); // name prefix

				// The body is written by the shared loop, so escaping rules for the name's own
				// bytes stay identical in both flavours.
				base.WriteTo(buff);
			}

			[System.Runtime.CompilerServices.SpecialName]
			internal override bool IsPlain()
			{
				return false;
			}
		}

		internal static PdfName FromPlainBytes(byte[] bytes)
		{

			// Same storage rule as FromSlashBytes, but it yields a PlainName, whose WriteTo is the
			// base one with no prefix. The keyword, operator and internal key fields above are the
			// callers in this class.
			return new PlainName { m_value = bytes };
		}

		/// <summary>
		/// Overrides only IsPlain, so its instances are written as bare bytes and print without a
		/// slash.
		/// </summary>
		private sealed class PlainName : PdfName
		{
			[System.Runtime.CompilerServices.SpecialName]
			internal override bool IsPlain()
			{
				return true;
			}
		}

		/// <summary>
		/// The public factory: it rejects null, encodes the string as UTF-8 and wraps the bytes in
		/// a slash-prefixed name. Each call allocates a new instance, even for text that matches a
		/// predefined field, but value equality makes the result interchangeable with that field;
		/// for example, Create("Type").Equals(PdfName.Type) is true.
		/// </summary>
		public static PdfName Create(string value)
		{
			// Only null is checked. Any other string, including one with spaces, delimiters or
			// non-ASCII characters, is accepted as is, and those bytes are dealt with at write
			// time by WriteTo.
			if (value == null)
				throw new ArgumentNullException("value");

			// UTF8Encoding.UTF8 is the static Encoding.UTF8, reached through the derived class.
			// Its GetBytes emits no byte-order mark, so the stored bytes are exactly the encoded
			// characters and ToText gives back the same string.
			return FromSlashBytes(UTF8Encoding.UTF8.GetBytes(value));
		}
	}
}
