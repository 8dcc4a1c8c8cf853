/*
 * Declares four enums: document fields, built-in document properties, single border sides and list
 * templates. None of them sets explicit values, so each member's number is its position counted
 * from zero, and the first member is the default.
 */
using System;


namespace SautinSoft.Document
{
	/// <summary>
	/// Unknown is zero, so an unset or default FieldType reads as Unknown; inserting a member
	/// shifts the number of every later one.
	/// </summary>
	internal enum FieldType
	{
		Unknown,
		Complex,
		CreateDate,
		Date,
		EditTime,
		PrintDate,
		SaveDate,
		Time,
		Compare,
		DocVariable,
		GoToButton,
		If,
		MacroButton,
		Print,
		Author,
		Comments,
		DocProperty,
		FileName,
		FileSize,
		Info,
		Keywords,
		LastSavedBy,
		NumChars,
		NumPages,
		NumWords,
		Subject,
		Template,
		Title,
		Formula,
		Advance,
		Eq,
		Symbol,
		Index,
		RD,
		TA,
		TC,
		TOA,
		TOC,
		XE,
		AutoText,
		AutoTextList,
		Bibliography,
		Citation,
		Hyperlink,
		IncludePicture,
		IncludeText,
		Link,
		NoteRef,
		PageRef,
		Quote,
		Ref,
		StyleRef,
		AddressBlock,
		Ask,
		Database,
		FillIn,
		GreetingLine,
		MergeField,
		MergeRec,
		MergeSeq,
		Next,
		NextIf,
		Set,
		SkipIf,
		AutoNum,
		AutoNumLgl,
		AutoNumOut,
		BarCode,
		ListNum,
		Page,
		RevNum,
		Section,
		SectionPages,
		Seq,
		Shape,
		UserAddress,
		UserInitials,
		UserName,
		FormCheckBox,
		FormDropDown,
		FormText,
		DisplayBarcode
	}

	internal enum BuiltInDocumentProperty
	{
		Title,
		Author,
		Subject,
		Comments,
		DateContentCreated,
		DateLastSaved,
		Category,
		Status,
		Keywords,
		LastSavedBy,
		Manager,
		Company,
		HyperlinkBase,
		Pages,
		Words,
		Characters,
		CharactersWithSpaces,
		Lines,
		Paragraphs,
		Creator,
		Producer
	}

	/// <summary>
	/// Left is zero and Top is one, on through DiagonalUp at seven.
	/// </summary>
	internal enum SingleBorderType
	{
		Left,
		Top,
		Right,
		Bottom,
		InsideHorizontal,
		InsideVertical,
		DiagonalDown,
		DiagonalUp
	}

	/// <summary>
	/// Bullet is zero and the default; LowerRomanNumberWithDot is twelve.
	/// </summary>
	internal enum ListTemplateType
	{
		Bullet,
		BulletCircle,
		BulletSquare,
		BulletDiamonds,
		BulletArrow,
		BulletCheckmark,
		LowerLetterWithBracket,
		NumberWithDot,
		NumberWithBracket,
		UpperRomanNumberWithDot,
		UpperLetterWithDot,
		LowerLetterWithDot,
		LowerRomanNumberWithDot
	}

}
