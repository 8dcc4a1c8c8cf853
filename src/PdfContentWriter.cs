/*
 * Serializes a PdfContent element tree into content-stream bytes and rebuilds the resource entries
 * that those bytes refer to by name. ApplyResources is the entry point. It clears the context's
 * resource maps and writes the root transform and state. WriteGroup then walks each element list,
 * calling WriteStateChanges before visual elements so only changed parameters are written, and
 * hands each element to the text, image, path, form, shading or mark writer. Those writers
 * register fonts, colour spaces, patterns, shadings, XObjects and state snapshots in the instance
 * maps. ApplyResources turns the maps into resource dictionaries at the end. The maps are never
 * cleared, so names carry into any later call on the same writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Content.Marked;
using SautinSoft.Pdf.Content.Patterns;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Filters;
using SautinSoft.Pdf.Objects;

/// <summary>
/// Output goes through the ByteSink base; every Write method appends operands and an operator to
/// that sink in call order.
/// </summary>
internal sealed class PdfContentWriter : ByteSink
{
	/// <summary>
	/// Source tree, and the holder of the resource context that ApplyResources clears and refills.
	/// </summary>
	private readonly PdfContent content;

	/// <summary>
	/// One name per font, numbered from fontNames.Count at first use, so the first font gets index
	/// 0. After the walk it becomes the Font resource dictionary.
	/// </summary>
	private readonly Dictionary<PdfBasicFont, PdfName> fontNames;

	/// <summary>
	/// One name per pattern, numbered in order of first use; it becomes the Pattern resource
	/// dictionary.
	/// </summary>
	private readonly Dictionary<PdfPattern, PdfName> patternNames;

	/// <summary>
	/// One name per shading, numbered in order of first use; it becomes the Shading resource
	/// dictionary.
	/// </summary>
	private readonly Dictionary<PdfShading, PdfName> shadingNames;

	/// <summary>
	/// Distinct state snapshots. A snapshot's list index is formatted into the name written to the
	/// stream, so entries must keep their positions once added.
	/// </summary>
	private readonly List<ExtGStateSnapshot> graphicsStates;

	/// <summary>
	/// Generated names of the colour spaces used by the written colours.
	/// </summary>
	private readonly Dictionary<PdfColorSpace, PdfName> y;

	/// <summary>
	/// Generated or reused names of the images and forms; both kinds share this map.
	/// </summary>
	private readonly Dictionary<PdfExternalObject, PdfName> C;

	public PdfContentWriter(Stream stream, PdfContent content)
		: base(stream)
	{
		this.content = content;
		fontNames = new Dictionary<PdfBasicFont, PdfName>();
		y = new Dictionary<PdfColorSpace, PdfName>();
		patternNames = new Dictionary<PdfPattern, PdfName>();
		shadingNames = new Dictionary<PdfShading, PdfName>();
		C = new Dictionary<PdfExternalObject, PdfName>();
		graphicsStates = new List<ExtGStateSnapshot>();
	}

	/// <summary>
	/// Writes a line feed (byte 10) only when ash has a non-zero length or force is true. Callers
	/// put this before nearly every operand group, and while ash is empty the call adds nothing.
	/// </summary>
	public override void WriteLineBreak(bool force = false)
	{
		if (ash.Length > 0 || force)
		{
			ash.WriteByte(10);
		}
	}

	/// <summary>
	/// Writes the six matrix numbers in the order M11, M12, M21, M22, OffsetX, OffsetY, as one
	/// operand list.
	/// </summary>
	private void WriteMatrix(PdfMatrix matrix)
	{
		Z(new double[6] { matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.OffsetX, matrix.OffsetY });
	}

	/// <summary>
	/// Writes the operands and operators that select a colour. alternateOperator picks the second
	/// string of each operator pair; WriteStateChanges passes false for the C value and true for
	/// the y value. If color.hrw() is true, nothing is written.
	/// </summary>
	private void WriteColor(PdfColor color, bool alternateOperator)
	{
		if (color.hrw())
		{
			return;
		}
		WriteLineBreak();
		// The three device families write their components directly, so they need no colour-space
		// resource.
		if (color.Space.Family == PdfColorSpaceFamily.DeviceGray)
		{
			base.Z(color.Z()[0]);
			Z(alternateOperator ? StringLookup.Z(-1718226493) : StringLookup.Z(-1718226636));
			return;
		}
		if (color.Space.Family == PdfColorSpaceFamily.DeviceRGB)
		{
			Z(new double[3] { color.Z()[0], color.Z()[1], color.Z()[2] });
			Z(alternateOperator ? StringLookup.Z(-1718226480) : StringLookup.Z(-1718226486));
			return;
		}
		if (color.Space.Family == PdfColorSpaceFamily.DeviceCMYK)
		{
			Z(new double[4] { color.Z()[0], color.Z()[1], color.Z()[2], color.Z()[3] });
			Z(alternateOperator ? StringLookup.Z(-1718226459) : StringLookup.Z(-1718226466));
			return;
		}
		// A pattern colour always registers its pattern. A colour space is registered only when it
		// has colorants; then the component values are written before the pattern name.
		if (color.Space.Family == PdfColorSpaceFamily.Pattern)
		{
			if (!patternNames.TryGetValue(color.Pattern, out var value))
			{
				// Count is read before the new entry is stored, so the first pattern gets index 0
				// and the next gets 1. An equal pattern reuses its earlier name.
				patternNames[color.Pattern] = value = PdfName.Create(string.Format(StringLookup.Z(-1718226452), patternNames.Count));
			}
			// With no colorants the standard Pattern name is written as the space, and no
			// component operands are written.
			if (color.Space.ColorantCount == 0)
			{
				PdfName.Pattern.WriteTo(this);
				Z(alternateOperator ? StringLookup.Z(-1718226553) : StringLookup.Z(-1718226439));
				WriteLineBreak();
			}
			else
			{
				if (!y.TryGetValue(color.Space, out var value2))
				{
					y[color.Space] = value2 = PdfName.Create(string.Format(StringLookup.Z(-1718226547), y.Count));
				}
				value2.WriteTo(this);
				Z(alternateOperator ? StringLookup.Z(-1718226553) : StringLookup.Z(-1718226439));
				WriteLineBreak();
				Z(color.Z());
			}
			value.WriteTo(this);
			Z(alternateOperator ? StringLookup.Z(-1718226522) : StringLookup.Z(-1718226535));
		}
		else
		{
			// Any other family, including Indexed or ICC-style spaces, is referenced by a
			// generated name stored in y and written later to the ColorSpace resources.
			if (!y.TryGetValue(color.Space, out var value3))
			{
				y[color.Space] = value3 = PdfName.Create(string.Format(StringLookup.Z(-1718226547), y.Count));
			}
			value3.WriteTo(this);
			Z(alternateOperator ? StringLookup.Z(-1718226553) : StringLookup.Z(-1718226439));
			// A colour with no components writes only the space selection, with no component
			// values and no second operator.
			if (color.Z().Length != 0)
			{
				WriteLineBreak();
				Z(color.Z());
				Z(alternateOperator ? StringLookup.Z(-1718226522) : StringLookup.Z(-1718226535));
			}
		}
	}

	/// <summary>
	/// Writes each parameter whose value in the element's scope differs from previous, and returns
	/// true if anything was written. A missing value counts as its default, from
	/// ExtGStateSnapshot.Default or ContentScope.etr. A value is still written when previous lacked
	/// it and current has it, even if both resolve to the default. Callers use the return value to
	/// decide whether to replace their scope.
	/// </summary>
	private bool WriteStateChanges(ContentScope previous, PdfVisualContentElement element)
	{
		ContentScope current = element.Z();
		bool result = false;
		if ((!previous.C.HasValue && current.C.HasValue) || !object.Equals(previous.C.GetValueOrDefault(ContentScope.etr.C.Value), current.C.GetValueOrDefault(ContentScope.etr.C.Value)))
		{
			WriteColor(current.C.GetValueOrDefault(ContentScope.etr.C.Value), alternateOperator: false);
			result = true;
		}
		if ((!previous.y.HasValue && current.y.HasValue) || !object.Equals(previous.y.GetValueOrDefault(ContentScope.etr.y.Value), current.y.GetValueOrDefault(ContentScope.etr.y.Value)))
		{
			WriteColor(current.y.GetValueOrDefault(ContentScope.etr.y.Value), alternateOperator: true);
			result = true;
		}
		// Example: previous LineWidth null and current null compare as equal defaults and write
		// nothing. Previous 2 and current null compare 2 with the default and write the default if
		// they differ.
		if ((previous.u.LineWidth == null && current.u.LineWidth != null) || !object.Equals(previous.u.LineWidth ?? ExtGStateSnapshot.Default.LineWidth, current.u.LineWidth ?? ExtGStateSnapshot.Default.LineWidth))
		{
			WriteLineBreak();
			base.Z((current.u.LineWidth ?? ExtGStateSnapshot.Default.LineWidth).Value);
			Z(StringLookup.Z(-1718226509));
			result = true;
		}
		if ((previous.u.LineCap == null && current.u.LineCap != null) || !object.Equals(previous.u.LineCap ?? ExtGStateSnapshot.Default.LineCap, current.u.LineCap ?? ExtGStateSnapshot.Default.LineCap))
		{
			WriteLineBreak();
			base.y((current.u.LineCap ?? ExtGStateSnapshot.Default.LineCap).Value);
			Z(StringLookup.Z(-1718226502));
			result = true;
		}
		if ((previous.u.LineJoin == null && current.u.LineJoin != null) || !object.Equals(previous.u.LineJoin ?? ExtGStateSnapshot.Default.LineJoin, current.u.LineJoin ?? ExtGStateSnapshot.Default.LineJoin))
		{
			WriteLineBreak();
			base.y((current.u.LineJoin ?? ExtGStateSnapshot.Default.LineJoin).Value);
			Z(StringLookup.Z(-1718226879));
			result = true;
		}
		if ((previous.u.MiterLimit == null && current.u.MiterLimit != null) || !object.Equals(previous.u.MiterLimit ?? ExtGStateSnapshot.Default.MiterLimit, current.u.MiterLimit ?? ExtGStateSnapshot.Default.MiterLimit))
		{
			WriteLineBreak();
			base.Z((current.u.MiterLimit ?? ExtGStateSnapshot.Default.MiterLimit).Value);
			Z(StringLookup.Z(-1718267693));
			result = true;
		}
		// The dash entry is a two-item array. Item 0 (the dash array) and item 1 (the number) are
		// written as operands.
		if ((previous.u.cla == null && current.u.cla != null) || !ExtGStateSnapshot.DashArraysEqual(previous.u.cla ?? ExtGStateSnapshot.Default.cla, current.u.cla ?? ExtGStateSnapshot.Default.cla))
		{
			WriteLineBreak();
			PdfArray pdfArray = current.u.cla ?? ExtGStateSnapshot.Default.cla;
			((PdfArray)ObjectEnumerations.GetResolvedItem(pdfArray, 0, new[] { PdfBasicObjectType.Array })).WriteTo(this);
			((PdfNumber)ObjectEnumerations.GetResolvedItem(pdfArray, 1, new[] { PdfBasicObjectType.Number })).WriteTo(this);
			Z(StringLookup.Z(-1718226872));
			result = true;
		}
		if ((previous.u.RenderingIntent == null && current.u.RenderingIntent != null) || !object.Equals(previous.u.RenderingIntent ?? ExtGStateSnapshot.Default.RenderingIntent, current.u.RenderingIntent ?? ExtGStateSnapshot.Default.RenderingIntent))
		{
			WriteLineBreak();
			(current.u.RenderingIntent ?? ExtGStateSnapshot.Default.RenderingIntent).WriteTo(this);
			Z(StringLookup.Z(-1718226857));
			result = true;
		}
		if ((previous.u.Flatness == null && current.u.Flatness != null) || !object.Equals(previous.u.Flatness ?? ExtGStateSnapshot.Default.Flatness, current.u.Flatness ?? ExtGStateSnapshot.Default.Flatness))
		{
			WriteLineBreak();
			base.Z((current.u.Flatness ?? ExtGStateSnapshot.Default.Flatness).Value);
			Z(StringLookup.Z(-1718226851));
			result = true;
		}
		// These scope values are only written for text elements. A non-text element with different
		// values leaves them unwritten, and previous still holds the old values.
		if (element is PdfTextContent)
		{
			if ((previous.U == null && current.U != null) || !object.Equals(previous.U ?? ContentScope.etr.U, current.U ?? ContentScope.etr.U))
			{
				WriteLineBreak();
				base.Z((current.U ?? ContentScope.etr.U).Value);
				Z(StringLookup.Z(-1718226844));
				result = true;
			}
			if ((previous.b == null && current.b != null) || !object.Equals(previous.b ?? ContentScope.etr.b, current.b ?? ContentScope.etr.b))
			{
				WriteLineBreak();
				base.Z((current.b ?? ContentScope.etr.b).Value);
				Z(StringLookup.Z(-1718226830));
				result = true;
			}
			if ((previous.D == null && current.D != null) || !object.Equals(previous.D ?? ContentScope.etr.D, current.D ?? ContentScope.etr.D))
			{
				WriteLineBreak();
				// The stored value is multiplied by 100 before writing; for example, 0.9 is
				// written as 90.
				base.Z((current.D ?? ContentScope.etr.D).Value * 100.0);
				Z(StringLookup.Z(-1718226824));
				result = true;
			}
			if ((previous.t == null && current.t != null) || !object.Equals(previous.t ?? ContentScope.etr.t, current.t ?? ContentScope.etr.t))
			{
				WriteLineBreak();
				base.Z((current.t ?? ContentScope.etr.t).Value);
				Z(StringLookup.Z(-1718226938));
				result = true;
			}
			if ((previous.M == null && current.M != null) || !object.Equals(previous.M ?? ContentScope.etr.M, current.M ?? ContentScope.etr.M))
			{
				WriteLineBreak();
				base.y((current.M ?? ContentScope.etr.M).Value);
				Z(StringLookup.Z(-1718226932));
				result = true;
			}
			if ((previous.e == null && current.e != null) || !object.Equals(previous.e ?? ContentScope.etr.e, current.e ?? ContentScope.etr.e))
			{
				WriteLineBreak();
				base.Z((current.e ?? ContentScope.etr.e).Value);
				Z(StringLookup.Z(-1718226918));
				result = true;
			}
		}
		// The font entry is item 0, a font dictionary, and item 1, the size. A font is written
		// only when the arrays differ and the current one is present, so removing a font never
		// writes anything.
		if (!ExtGStateSnapshot.FontArraysEqual(previous.u.cld, current.u.cld) && current.u.cld != null)
		{
			double value = ((PdfNumber)ObjectEnumerations.GetResolvedItem(current.u.cld, 1, new[] { PdfBasicObjectType.Number })).Value;
			PdfBasicFont basicFont = PdfBasicFont.FromDictionary((PdfDictionary)ObjectEnumerations.GetResolvedItem(current.u.cld, 0, new[] { PdfBasicObjectType.Dictionary }));
			basicFont.hte();
			// Fonts are looked up by the PdfBasicFont made from the dictionary, so an equal font
			// reuses its generated name.
			if (!fontNames.TryGetValue(basicFont, out var value2))
			{
				fontNames[basicFont] = value2 = PdfName.Create(string.Format(StringLookup.Z(-1718226912), fontNames.Count));
			}
			WriteLineBreak();
			value2.WriteTo(this);
			base.Z();
			base.Z(value);
			Z(StringLookup.Z(-1718226899));
			result = true;
		}
		// The remaining parameters are collected into one snapshot. Only keys that differ and have
		// an accessor are copied, using the current value or the default.
		ExtGStateSnapshot graphicsState = null;
		foreach (PdfName key in previous.u.EnumerateDifferingKeys(current.u))
		{
			if (ExtGStateSnapshot.Accessors.TryGetValue(key, out var action))
			{
				if (graphicsState == null)
				{
					graphicsState = new ExtGStateSnapshot();
				}
				action.Item2(graphicsState, action.Item1(current.u) ?? action.Item1(ExtGStateSnapshot.Default));
			}
		}
		if (graphicsState != null)
		{
			// An existing snapshot with no differing keys is reused. For example, two elements
			// that need the same extra state both get index 0, so only one entry is added.
			int num = graphicsStates.FindIndex((ExtGStateSnapshot w) => w.HasNoDifferingKeys(graphicsState));
			if (num == -1)
			{
				num = graphicsStates.Count;
				graphicsStates.Add(graphicsState);
			}
			WriteLineBreak();
			PdfName.Create(string.Format(StringLookup.Z(-1718226885), num)).WriteTo(this);
			Z(StringLookup.Z(-1718226745));
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Writes the text position, then the encoded text. When previousTextTransform is given and
	/// both matrices have the linear part 1, 0, 0, 1, only the offset difference is written. For
	/// example, a previous offset of (100, 700) and a new one of (100, 686) write 0 and -14.
	/// Otherwise the full TextTransform is written. Callers pass null whenever a position delta
	/// would not hold, such as after state changes.
	/// </summary>
	private void WriteText(PdfTextContent text, PdfMatrix? previousTextTransform)
	{
		WriteLineBreak();
		if (previousTextTransform.HasValue)
		{
			if (previousTextTransform.Value.M11 == 1.0 && previousTextTransform.Value.M12 == 0.0 && previousTextTransform.Value.M21 == 0.0 && previousTextTransform.Value.M22 == 1.0 && text.TextTransform.M11 == 1.0 && text.TextTransform.M12 == 0.0 && text.TextTransform.M21 == 0.0 && text.TextTransform.M22 == 1.0)
			{
				Z(new double[2]
				{
					text.TextTransform.OffsetX - previousTextTransform.Value.OffsetX,
					text.TextTransform.OffsetY - previousTextTransform.Value.OffsetY
				});
				Z(StringLookup.Z(-1718226739));
			}
			else
			{
				WriteMatrix(text.TextTransform);
				Z(StringLookup.Z(-1718226725));
			}
		}
		else
		{
			WriteMatrix(text.TextTransform);
			Z(StringLookup.Z(-1718226725));
		}
		WriteLineBreak();
		PdfBasicObject stringOrArray = text.EncodedText.GetStringOrArray();
		// A single string and an array (strings mixed with adjustments) use different operators.
		if (stringOrArray is PdfString pdfString)
		{
			pdfString.WriteTo(this);
			Z(StringLookup.Z(-1718226719));
		}
		else
		{
			((PdfArray)stringOrArray).WriteTo(this);
			Z(StringLookup.Z(-1718226712));
		}
	}

	/// <summary>
	/// An inline image is written as an abbreviated dictionary followed by its encoded bytes. Any
	/// other image is written as a named XObject reference.
	/// </summary>
	private void WriteImage(PdfImageContent imageContent)
	{
		PdfImage image = imageContent.Image;
		if (imageContent.IsInline)
		{
			WriteLineBreak();
			PdfName.eh.WriteTo(this);
			// Length is written only when it resolves to an integer.
			if (DictionaryChain.GetEntryResolved(image.GetDictionary(), PdfName.Length, true, new[] { PdfBasicObjectType.Number }) is PdfInteger pdfInteger)
			{
				PdfName.L.WriteTo(this);
				base.Z();
				pdfInteger.WriteTo(this);
			}
			PdfName.W.WriteTo(this);
			base.Z();
			PdfInteger.Create(image.Width).WriteTo(this);
			PdfName.H.WriteTo(this);
			base.Z();
			PdfInteger.Create(image.Height).WriteTo(this);
			// A mask image writes the mask flag instead of the colour space and bits per
			// component.
			if (image.ImageMask)
			{
				PdfName.IM.WriteTo(this);
				base.Z();
				PdfBoolean.True.WriteTo(this);
			}
			else
			{
				PdfName.CS.WriteTo(this);
				// Gq, CMYK and Indexed spaces map to their short names. Any other space is written
				// as RGB.
				if (image.ColorSpace is Gq)
				{
					PdfName.G.WriteTo(this);
				}
				else if (image.ColorSpace is CmykColorSpace)
				{
					PdfName.CMYK.WriteTo(this);
				}
				else if (image.ColorSpace is IndexedColorSpace)
				{
					PdfName.I.WriteTo(this);
				}
				else
				{
					PdfName.RGB.WriteTo(this);
				}
				PdfName.BPC.WriteTo(this);
				base.Z();
				// Bits per component defaults to 8 when the image leaves it unset.
				PdfInteger.Create(image.BitsPerComponent ?? 8).WriteTo(this);
			}
			// flag stays true unless the first filter is ASCIIHex or ASCII85. When it is false,
			// the base.Z() calls around the data are skipped. Only the first filter in the list is
			// written.
			bool flag = true;
			PdfFilter pdfFilter = image.GetDictionary().Stream.Filters.FirstOrDefault();
			if (pdfFilter != null)
			{
				switch (pdfFilter.FilterType)
				{
				case PdfFilterType.ASCIIHexDecode:
					PdfName.F.WriteTo(this);
					PdfName.AHx.WriteTo(this);
					flag = false;
					break;
				case PdfFilterType.ASCII85Decode:
					PdfName.F.WriteTo(this);
					PdfName.A85.WriteTo(this);
					flag = false;
					break;
				case PdfFilterType.LZWDecode:
					PdfName.F.WriteTo(this);
					PdfName.LZW.WriteTo(this);
					break;
				case PdfFilterType.FlateDecode:
					PdfName.F.WriteTo(this);
					PdfName.Fl.WriteTo(this);
					break;
				case PdfFilterType.RunLengthDecode:
					PdfName.F.WriteTo(this);
					PdfName.RL.WriteTo(this);
					break;
				case PdfFilterType.CCITTFaxDecode:
					PdfName.F.WriteTo(this);
					PdfName.CFF.WriteTo(this);
					break;
				case PdfFilterType.DCTDecode:
					PdfName.F.WriteTo(this);
					PdfName.DCT.WriteTo(this);
					break;
				}
			}
			base.Z();
			PdfName.mh.WriteTo(this);
			if (flag)
			{
				base.Z();
			}
			// The bytes are read in Encoded state, so they match the filter name written above.
			using (Stream stream = image.GetDictionary().Stream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Encoded))
			{
				byte[] array = new byte[stream.Length];
				stream.Read(array, 0, array.Length);
				Z(array);
			}
			if (flag)
			{
				base.Z();
			}
			PdfName.kh.WriteTo(this);
		}
		else
		{
			// The name is reused from C first, then from any context entry already holding this
			// exact image instance (reference comparison). Only when neither has one is a new name
			// generated.
			if (!C.TryGetValue(image, out var value))
			{
				value = content.GetContext().icq().FirstOrDefault((KeyValuePair<PdfName, PdfExternalObject> w) => (object)w.Value == image)
					.Key;
				if (value == null)
				{
					// Numbering starts at the count of images already in C and increases until the
					// name is in neither C nor the context's existing entries. For example, with
					// two named images it tries index 2, then 3 if 2 is taken.
					int index = C.Count((KeyValuePair<PdfExternalObject, PdfName> w) => w.Key is PdfImage);
					do
					{
						value = PdfName.Create(string.Format(StringLookup.Z(-1718226697), index++));
					}
					while (C.Any((KeyValuePair<PdfExternalObject, PdfName> w) => value.Equals(w.Value)) || content.GetContext().icq().y(value));
				}
				C[image] = value;
			}
			WriteLineBreak();
			value.WriteTo(this);
			Z(StringLookup.Z(-1718226813));
		}
	}

	/// <summary>
	/// Writes each subpath's construction, then the clipping operator if applied, then one painting
	/// operator. Stroke plus fill, stroke only, fill only, or neither each write a different final
	/// operator.
	/// </summary>
	private void WritePath(PdfPathContent path)
	{
		foreach (PdfSubpath subpath in path.Subpaths)
		{
			WriteLineBreak();
			// A closed subpath of exactly three straight segments is written as one rectangle
			// operand set when it starts along a horizontal edge.
			if (subpath.IsClosed && subpath.Segments.Count == 3 && subpath.Segments.All((PdfLineSegment w) => w.IsStraight))
			{
				PdfLineSegment pdfLineSegment = subpath.Segments[0];
				PdfPoint endPoint = pdfLineSegment.EndPoint;
				pdfLineSegment = subpath.Segments[1];
				PdfPoint endPoint2 = pdfLineSegment.EndPoint;
				pdfLineSegment = subpath.Segments[2];
				PdfPoint endPoint3 = pdfLineSegment.EndPoint;
				PdfPoint startPoint = subpath.StartPoint;
				// For example, a start of (10,20) and ends at (110,20), (110,70) and (10,70) give
				// 10 20 100 50. A rectangle traced vertically first fails these tests and is
				// written segment by segment.
				if (startPoint.X == endPoint3.X && endPoint.X == endPoint2.X && startPoint.Y == endPoint.Y && endPoint3.Y == endPoint2.Y)
				{
					Z(new double[4]
					{
						startPoint.X,
						startPoint.Y,
						endPoint.X - startPoint.X,
						endPoint2.Y - endPoint.Y
					});
					Z(StringLookup.Z(-1718226807));
					continue;
				}
			}
			Z(new double[2]
			{
				subpath.StartPoint.X,
				subpath.StartPoint.Y
			});
			Z(StringLookup.Z(-1718226793));
			foreach (PdfLineSegment segment in subpath.Segments)
			{
				WriteLineBreak();
				if (segment.IsStraight)
				{
					Z(new double[2]
					{
						segment.EndPoint.X,
						segment.EndPoint.Y
					});
					Z(StringLookup.Z(-1718226786));
				}
				else
				{
					// A curve writes control point 1, control point 2, then the end point, six
					// numbers in all.
					Z(new double[6]
					{
						segment.ControlPoint1.X,
						segment.ControlPoint1.Y,
						segment.ControlPoint2.X,
						segment.ControlPoint2.Y,
						segment.EndPoint.X,
						segment.EndPoint.Y
					});
					Z(StringLookup.Z(-1718226779));
				}
			}
			if (subpath.IsClosed)
			{
				WriteLineBreak();
				Z(StringLookup.Z(-1718299311));
			}
		}
		// The clip operator comes after all subpaths and before the painting operator, with its
		// own fill rule.
		if (path.Format.Clip.IsApplied)
		{
			WriteLineBreak();
			Z(path.Format.Clip.Rule == PdfFillRule.EvenOdd ? StringLookup.Z(-1718226764) : StringLookup.Z(-1718226772));
		}
		if (path.Format.Stroke.IsApplied && path.Format.Fill.IsApplied)
		{
			WriteLineBreak();
			Z(path.Format.Fill.Rule == PdfFillRule.EvenOdd ? StringLookup.Z(-1718227125) : StringLookup.Z(-1718227133));
			return;
		}
		if (path.Format.Stroke.IsApplied)
		{
			WriteLineBreak();
			Z(StringLookup.Z(-1718097123));
			return;
		}
		if (path.Format.Fill.IsApplied)
		{
			WriteLineBreak();
			Z(path.Format.Fill.Rule == PdfFillRule.EvenOdd ? StringLookup.Z(-1718227118) : StringLookup.Z(-1718304362));
			return;
		}
		WriteLineBreak();
		Z(StringLookup.Z(-1718191341));
	}

	/// <summary>
	/// Names are resolved like non-inline images: C first, then a context entry holding this exact
	/// form. Otherwise a new name is numbered from the count of forms in C until it is unused.
	/// Images and forms share C, so uniqueness is checked across both.
	/// </summary>
	private void WriteForm(PdfFormContent formContent)
	{
		PdfForm form = formContent.Form;
		if (!C.TryGetValue(form, out var value))
		{
			value = content.GetContext().icq().FirstOrDefault((KeyValuePair<PdfName, PdfExternalObject> w) => (object)w.Value == form)
				.Key;
			if (value == null)
			{
				int index = C.Count((KeyValuePair<PdfExternalObject, PdfName> w) => w.Key is PdfForm);
				do
				{
					value = PdfName.Create(string.Format(StringLookup.Z(-1718227111), index++));
				}
				while (C.Any((KeyValuePair<PdfExternalObject, PdfName> w) => value.Equals(w.Value)) || content.GetContext().icq().y(value));
			}
			C[form] = value;
		}
		WriteLineBreak();
		value.WriteTo(this);
		Z(StringLookup.Z(-1718226813));
	}

	/// <summary>
	/// Shadings are named by first use, with index shadingNames.Count, and referenced by that name.
	/// </summary>
	private void WriteShading(PdfShadingContent shadingContent)
	{
		if (!shadingNames.TryGetValue(shadingContent.Shading, out var value))
		{
			shadingNames[shadingContent.Shading] = value = PdfName.Create(string.Format(StringLookup.Z(-1718227099), shadingNames.Count));
		}
		WriteLineBreak();
		value.WriteTo(this);
		Z(StringLookup.Z(-1718227087));
	}

	/// <summary>
	/// An end mark writes only its operator. Otherwise the tag is written, followed by no
	/// properties, an inline dictionary, or a generated property name, each with its own point or
	/// sequence operator.
	/// </summary>
	private void WriteMark(PdfContentMark mark)
	{
		WriteLineBreak();
		if (mark.MarkType == PdfContentMarkType.End)
		{
			Z(StringLookup.Z(-1718227073));
			return;
		}
		mark.Tag.Z().WriteTo(this);
		if (mark.Properties.GetCollection().Count == 0)
		{
			Z((mark.MarkType == PdfContentMarkType.Point) ? StringLookup.Z(-1718227182) : StringLookup.Z(-1718227195));
			return;
		}
		if (mark.Properties.GetCollection() is PdfDictionary pdfDictionary)
		{
			// A dictionary without indirect references is written inline. Otherwise its Z(false)
			// is set and it is stored in the context's ics() under a new name.
			if (!pdfDictionary.ContainsIndirect())
			{
				((PdfBasicContainer)pdfDictionary).Z(true);
				pdfDictionary.WriteTo(this);
				Z((mark.MarkType == PdfContentMarkType.Point) ? StringLookup.Z(-1718227162) : StringLookup.Z(-1718227176));
				return;
			}
			((PdfBasicContainer)pdfDictionary).Z(false);
		}
		// The index is the ics() count before insertion, so after ApplyResources clears it the
		// first entry gets 0. Dictionary and other collections use different name formats.
		PdfName pdfName = ((mark.Properties.GetCollection() is PdfDictionary) ? PdfName.Create(string.Format(StringLookup.Z(-1718227143), content.GetContext().ics().Count)) : PdfName.Create(string.Format(StringLookup.Z(-1718227155), content.GetContext().ics().Count)));
		content.GetContext().ics().C(pdfName, mark.Properties);
		pdfName.WriteTo(this);
		Z((mark.MarkType == PdfContentMarkType.Point) ? StringLookup.Z(-1718226990) : StringLookup.Z(-1718227003));
	}

	/// <summary>
	/// Walks one group's linked elements in order. value holds the transform already written for
	/// this group, starting at the identity. When an element's Transform differs,
	/// value.MultiplyByInverse(Transform) is written and value is replaced. scope holds the last
	/// state written. textTransform holds the last text position, and inTextObject tracks whether a
	/// text object is open.
	/// </summary>
	private void WriteGroup(PdfContentGroup group)
	{
		ContentScope scope = group.Z();
		PdfMatrix value = PdfMatrix.Identity;
		PdfMatrix? textTransform = null;
		bool inTextObject = false;
		for (PdfContentElement pdfContentElement = group.Elements.First; pdfContentElement != null; pdfContentElement = pdfContentElement.Next)
		{
			if (pdfContentElement is PdfVisualContentElement pdfVisualContentElement)
			{
				if (pdfContentElement is PdfTextContent pdfTextContent)
				{
					// A transform change inside an open text object first closes the object, then
					// writes the matrix. textTransform is cleared so the next text writes a full
					// matrix.
					if (!value.Equals(pdfVisualContentElement.Transform))
					{
						if (inTextObject)
						{
							WriteLineBreak();
							Z(StringLookup.Z(-1718226984));
							inTextObject = false;
						}
						WriteLineBreak();
						WriteMatrix(value.MultiplyByInverse(pdfVisualContentElement.Transform));
						Z(StringLookup.Z(-1718226969));
						value = pdfVisualContentElement.Transform;
						textTransform = null;
					}
					// The text object is opened lazily and left open across consecutive text
					// elements, so a run of text shares one object.
					if (!inTextObject)
					{
						WriteLineBreak();
						Z(StringLookup.Z(-1718226963));
						inTextObject = true;
					}
					if (WriteStateChanges(scope, pdfVisualContentElement))
					{
						textTransform = null;
						scope = pdfVisualContentElement.Z();
					}
					WriteText(pdfTextContent, textTransform);
					textTransform = pdfTextContent.TextTransform;
					continue;
				}
				// Any non-text visual element ends an open text object and forgets the text
				// position.
				textTransform = null;
				if (inTextObject)
				{
					WriteLineBreak();
					Z(StringLookup.Z(-1718226984));
					inTextObject = false;
				}
				if (!value.Equals(pdfVisualContentElement.Transform))
				{
					WriteLineBreak();
					WriteMatrix(value.MultiplyByInverse(pdfVisualContentElement.Transform));
					Z(StringLookup.Z(-1718226969));
					value = pdfVisualContentElement.Transform;
				}
				// A nested group is bracketed by two operators, with its state differences written
				// inside. scope is not replaced, so the next sibling is still compared with the
				// state from before the group.
				if (pdfContentElement is PdfContentGroup pdfContentGroup)
				{
					WriteLineBreak();
					Z(StringLookup.Z(-1718207238));
					WriteStateChanges(scope, pdfContentGroup);
					WriteGroup(pdfContentGroup);
					WriteLineBreak();
					Z(StringLookup.Z(-1718226956));
					continue;
				}
				// For other elements, scope moves to the element's state only when something was
				// written, keeping later comparisons relative to what the stream holds.
				if (WriteStateChanges(scope, pdfVisualContentElement))
				{
					scope = pdfVisualContentElement.Z();
				}
				switch (pdfContentElement.ElementType)
				{
				case PdfContentElementType.Image:
					WriteImage((PdfImageContent)pdfContentElement);
					break;
				case PdfContentElementType.Path:
					WritePath((PdfPathContent)pdfContentElement);
					break;
				case PdfContentElementType.Form:
					WriteForm((PdfFormContent)pdfContentElement);
					break;
				case PdfContentElementType.Shading:
					WriteShading((PdfShadingContent)pdfContentElement);
					break;
				}
			}
			else
			{
				// Elements that are neither visual nor marks are skipped without output.
				if (!(pdfContentElement is PdfContentMark pdfContentMark))
				{
					continue;
				}
				textTransform = null;
				if (pdfContentMark.MarkType == PdfContentMarkType.Start)
				{
					// Scans forward from a start mark, counting nesting. The scan stops when the
					// matching end brings num to 0, or at the first element that is neither a mark
					// nor text. flag records whether text was seen.
					int num = 1;
					bool flag = false;
					for (PdfContentElement next = pdfContentMark.Next; num != 0 && next != null; next = next.Next)
					{
						if (next is PdfContentMark pdfContentMark2)
						{
							switch (pdfContentMark2.MarkType)
							{
							case PdfContentMarkType.Start:
								num++;
								break;
							case PdfContentMarkType.End:
								num--;
								break;
							}
						}
						else
						{
							if (!(next is PdfTextContent))
							{
								break;
							}
							flag = true;
						}
					}
					// Example: Start, Text, End gives num 0 and flag true, so a text object opens
					// before the mark and the whole span sits inside it. Start followed by a path
					// stops with num 1, and an open text object is closed before the mark.
					if (!inTextObject)
					{
						if (num == 0 && flag)
						{
							WriteLineBreak();
							Z(StringLookup.Z(-1718226963));
							inTextObject = true;
						}
					}
					else if (num != 0)
					{
						WriteLineBreak();
						Z(StringLookup.Z(-1718226984));
						inTextObject = false;
					}
				}
				WriteMark(pdfContentMark);
			}
		}
		// An open text object is closed before the group ends, so nothing in it carries into the
		// caller.
		if (inTextObject)
		{
			WriteLineBreak();
			Z(StringLookup.Z(-1718226984));
		}
	}

	/// <summary>
	/// Clears the context's resource entries and maps before writing, because WriteMark adds to
	/// ics() during the walk. icq() is not cleared, so image and form names already in the context
	/// can still be found and reused. The root transform is written if it is not the identity.
	/// State is written against an empty scope, so every value present is emitted. Resource
	/// dictionaries are then built from the maps filled during the walk.
	/// </summary>
	public void ApplyResources()
	{
		content.GetContext().GetDictionary().Remove(PdfName.ExtGState);
		content.GetContext().GetDictionary().Remove(PdfName.ProcSet);
		content.GetContext().Z().Clear();
		content.GetContext().ico().Clear();
		content.GetContext().icp().Clear();
		content.GetContext().icr().Clear();
		content.GetContext().ics().Clear();
		if (!content.Transform.Equals(PdfMatrix.Identity))
		{
			WriteLineBreak();
			WriteMatrix(content.Transform);
			Z(StringLookup.Z(-1718226969));
		}
		WriteStateChanges(new ContentScope(), content);
		WriteGroup(content);
		if (fontNames.Count > 0)
		{
			// Each resource dictionary maps the generated name to the object's collection, made
			// indirect.
			content.GetContext().GetDictionary()[PdfName.Font] = PdfDictionary.Create(fontNames.Select((KeyValuePair<PdfBasicFont, PdfName> w) => new PdfDictionaryEntry(w.Value, w.Key.GetCollection().MakeIndirect(true))));
		}
		if (C.Count > 0)
		{
			// Images and forms from C replace the whole XObject entry, so every object referenced
			// in the stream is listed under the name written for it.
			content.GetContext().GetDictionary()[PdfName.XObject] = PdfDictionary.Create(C.Select((KeyValuePair<PdfExternalObject, PdfName> w) => new PdfDictionaryEntry(w.Value, w.Key.GetCollection().MakeIndirect(true))));
		}
		if (y.Count > 0)
		{
			content.GetContext().GetDictionary()[PdfName.ColorSpace] = PdfDictionary.Create(y.Select((KeyValuePair<PdfColorSpace, PdfName> w) => new PdfDictionaryEntry(w.Value, w.Key.GetCollection().MakeIndirect(true))));
		}
		if (patternNames.Count > 0)
		{
			content.GetContext().GetDictionary()[PdfName.Pattern] = PdfDictionary.Create(patternNames.Select((KeyValuePair<PdfPattern, PdfName> w) => new PdfDictionaryEntry(w.Value, w.Key.GetCollection().MakeIndirect(true))));
		}
		if (shadingNames.Count > 0)
		{
			content.GetContext().GetDictionary()[PdfName.Shading] = PdfDictionary.Create(shadingNames.Select((KeyValuePair<PdfShading, PdfName> w) => new PdfDictionaryEntry(w.Value, w.Key.GetCollection().MakeIndirect(true))));
		}
		// The snapshots go to the context as a list. Their positions must match the indices
		// written in WriteStateChanges.
		if (graphicsStates.Count > 0)
		{
			content.GetContext().Z(graphicsStates);
		}
	}
}
