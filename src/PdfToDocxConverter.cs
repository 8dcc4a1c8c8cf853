/*
 * Converts a PDF document into a word-processing document model, one page at a time.
 * ConvertDocument copies the PDF info fields into document properties and picks the page range.
 * For each page it renders the content into layers, binds link annotations to the text, images and
 * paths they cover, and sets up the section's page size, margins and background. Then, according
 * to the layout mode, it turns the text lines into paragraphs, tables and column sections through
 * AddPageContent and AddBlocks, and turns the remaining items into shapes placed behind the text.
 * Two fields carry per-page state between these steps: pageSetup and floatingLayer.
 * ConvertDocument must assign both before the layout methods read them. TextRunBuilder groups
 * characters into runs and spreads the measured extra spacing over those runs, and fonts are
 * resolved through a cache that all pages share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SkiaSharp;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Actions;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Filters;
using SautinSoft.Pdf.Objects;

internal sealed partial class PdfToDocxConverter
{
	/// <summary>
	/// Options read throughout the conversion, chiefly KeepCharScaleAndSpacing, ShapeGrouping and
	/// ShapeAnchoring, which switch between different spacing and placement paths.
	/// </summary>
	private readonly DocxSaveOptions options;
	/// <summary>
	/// Output model; every paragraph, shape, table and section created here is constructed against
	/// it.
	/// </summary>
	private readonly DocumentModel document;
	/// <summary>
	/// Page setup of the section for the page being converted. ConvertDocument assigns it before
	/// any layout step, and CreateFloatingShapes and SetPageBackground read page-sized values from
	/// it.
	/// </summary>
	private aZ pageSetup;

	/// <summary>
	/// Items that did not become flowing text. Layout steps pull anchored items out of it, and
	/// CreateFloatingShapes turns what is left into page-positioned shapes. ConvertDocument
	/// replaces it with a fresh layer for each page.
	/// </summary>
	private ObjectLayer floatingLayer;

	private PdfToDocxConverter(DocumentModel document, DocxSaveOptions options)
	{
		this.document = document;
		this.options = options;
		// Starts empty so the field is not null before ConvertDocument installs a page's own
		// layer.
		this.floatingLayer = new ObjectLayer();
	}

	/// <summary>
	/// Fallback font family, looked up once by a fixed key and shared by all instances; ResetFont
	/// and AddSpacingParagraphs use it when a paragraph's font has to be replaced.
	/// </summary>
	private static readonly IW defaultFontFamily = OW.Z()[StringLookup.Z(-1718343734)];

	/// <summary>
	/// Encodes the image into a memory stream and returns a picture placed at its offset from
	/// origin. When the image carries a link binding, the picture is instead wrapped in a link
	/// inside a borderless frame. The frame takes the position and rotation, and the inner picture
	/// gets only a size. The horizontal offset subtracts origin from item, while the vertical one
	/// subtracts item from origin, which flips PDF's upward axis.
	/// </summary>
	private DrawableBase CreateImage(ContextHolder image, LayerItem origin)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			BitmapSource source = image.GetOwner();
			// DCTDecode sources that fail the first check are rebuilt from their samples, as Gray8
			// or Rgba8888 depending on the source flag, and encoded at quality 90. All other
			// sources are rendered through PathHelpers.ToBitmap and encoded at 100.
			if (!source.Z() && source.idz() == PdfFilterType.DCTDecode)
			{
				using (SKBitmap bitmap = BitmapFactory.Z(source.iea(), source.idy(), source.ieb(), source.u() ? SKColorType.Gray8 : SKColorType.Rgba8888, SKAlphaType.Unpremul))
				{
					BitmapFactory.Z(bitmap, stream, 90);
				}
			}
			else
			{
				using (SKBitmap bitmap = PathHelpers.ToBitmap(source))
				{
					BitmapFactory.u(bitmap, stream, 100);
				}
			}

			// Unlinked images return the picture directly, with the image's angle negated as the
			// rotation.
			if (image.GetBinding() == null)
			{
				Yk picture = new Yk(this.document, (IShapeCommand)new DeferredKind(new PointPosition(((LayerItem)image).Z() - origin.Z(), origin.u() - image.u()), new Dimensions(image.M(), image.t())), stream);
				picture.ibd().Z(0.0);
				picture.Rotation(-image.hzp());
				return picture;
			}

			// Linked image: the frame gets the same position and negated angle that an unlinked
			// picture would have, so linking does not move the image on the page.
			Wk frame = new Wk(this.document, new DeferredKind(new PointPosition(((LayerItem)image).Z() - origin.Z(), origin.u() - image.u()), new Dimensions(image.M(), image.t())));
			frame.ibd().Z(0.0);
			frame.ibd().Z().Z();
			frame.State().Z();
			frame.Rotation(-image.hzp());

			NodeChain paragraph = new NodeChain(this.document);
			// The inner picture reuses the same stream but has only a resolved size, because the
			// frame around it supplies the placement.
			Yk linkedPicture = new Yk(this.document, (IShapeCommand)new ResolvedValue(new Dimensions(image.M(), image.t())), stream);
			paragraph.Z().Add(new ShapeGroup(this.document, image.GetBinding().jxj(), new NavigableNode[]
			{
				linkedPicture
			}));

			// The frame body receives one paragraph whose only content is the link element
			// wrapping the picture.
			frame.ibe().Z(new PageDirection(0.0));
			frame.ibe().u(true);
			frame.ibe().ihg().Add(paragraph);

			return frame;
		}
	}

	/// <summary>
	/// Builds a freeform shape from the path's points. Each point is measured from the path item's
	/// own coordinates, horizontally as point minus item and vertically as item minus point. For
	/// example, an item value of 500 and a point Y of 480 give 20. The shape is then either given a
	/// page offset from origin or wrapped in a linked frame.
	/// </summary>
	private DrawableBase CreatePathShape(PathShape path, LayerItem origin)
	{
		Wk shape = new Wk(this.document, new ResolvedValue(new Dimensions(path.M(), path.t())));

		shape.ibd().Z().Z();

		mk figure = shape.Resources().hhj().Z(new Dimensions(path.M(), path.t()));

		// The first point starts the figure, and the loop below adds every later point in order.
		figure.Z(new PointPosition(path.Points()[0].X - ((LayerItem)path).Z(), ((LayerItem)path).u() - path.Points()[0].Y));

		for (int i = 1; i < path.Points().Length; i++)
		{
			figure.u(new PointPosition(path.Points()[i].X - ((LayerItem)path).Z(), ((LayerItem)path).u() - path.Points()[i].Y));
		}

		if (path.Points().Length > 1 && path.Points()[0] == path.Points()[path.Points().Length - 1])
		{
			figure.u();
		}

		// When IsClosed returns true, the path is styled as a stroked outline with color, opacity,
		// width, cap, dash and join. Otherwise it only gets a fill in the path's color and
		// opacity.
		if (path.IsClosed())
		{
			hk outline = shape.ibd();
			outline.Z().Z(RO.Z(path.Color(), path.Opacity()));
			outline.Z(path.Width());
			// Caps other than Round and Square fall through to Flat.
			switch (path.LineCap())
			{
				case PdfLineCap.Round:
					outline.Z(Nk.Round);
					break;
				case PdfLineCap.Square:
					outline.Z(Nk.Square);
					break;
				default:
					outline.Z(Nk.Flat);
					break;
			}
			// Depending on a check on the dash pattern, the line is either solid or one generic
			// dash style; the pattern's own lengths are not copied.
			outline.Z(path.DashPattern().Z() ? Hk.Solid : Hk.Dash);
			// Joins other than Round and Bevel fall through to Miter.
			switch (path.LineJoin())
			{
				case PdfLineJoin.Round:
					outline.Z(Ak.Round);
					break;
				case PdfLineJoin.Bevel:
					outline.Z(Ak.Bevel);
					break;
				default:
					outline.Z(Ak.Miter);
					break;
			}
		}
		else
		{
			shape.State().Z(RO.Z(path.Color(), path.Opacity()));
		}

		// With no owner binding, the shape itself receives the offset from origin. Otherwise it is
		// nested in a link inside a frame built the same way as in CreateImage.
		if (path.Owner() == null)
		{
			shape.Container(new DeferredKind(new PointPosition(((LayerItem)path).Z() - origin.Z(), origin.u() - ((LayerItem)path).u()), new Dimensions(path.M(), path.t())));

			return shape;
		}

		Wk frame = new Wk(this.document, new DeferredKind(new PointPosition(((LayerItem)path).Z() - origin.Z(), origin.u() - ((LayerItem)path).u()), new Dimensions(path.M(), path.t())));

		frame.ibd().Z(0.0);
		frame.ibd().Z().Z();
		frame.State().Z();

		NodeChain paragraph = new NodeChain(this.document);
		paragraph.Z().Add(new ShapeGroup(this.document, path.Owner().jxj(), new NavigableNode[]
		{
			shape
		}));

		frame.ibe().Z(new PageDirection(0.0));
		frame.ibe().u(true);
		frame.ibe().ihg().Add(paragraph);

		return frame;
	}

	/// <summary>
	/// Places a detected table inside a borderless frame at its offset from origin. The frame body
	/// resizes the shape to fit the text, and AddTable fills it using the table's own area, so the
	/// table indent is measured from that area and not from the page.
	/// </summary>
	private DrawableBase CreateTableFrame(bV table, LayerItem origin)
	{
		Wk frame = new Wk(this.document, new DeferredKind(new PointPosition(((LayerItem)table).Z() - origin.Z(), origin.u() - table.u()), new Dimensions(table.M(), table.t())));
		frame.ibd().Z().Z();

		ak body = frame.ibe();
		body.Z(fk.ResizeShapeToFitText);
		body.Z(new PageDirection(0.0));

		this.AddTable(body.ihg(), table.hzn(), table);

		return frame;
	}

	/// <summary>
	/// Dispatches on the item's runtime type: paths, images, rotated or upright text boxes, and
	/// tables. Any other item yields null, as does an image where either of the two checked source
	/// values is zero. Every caller skips null results.
	/// </summary>
	private DrawableBase CreateShape(LayerItem item, LayerItem origin)
	{
		PathShape path = item as PathShape;
		if (path != null)
		{
			return this.CreatePathShape(path, origin);
		}
		ContextHolder image = item as ContextHolder;
		if (image != null)
		{
			if (image.GetOwner().idy() == 0 || image.GetOwner().ieb() == 0)
			{
				return null;
			}
			return this.CreateImage(image, origin);
		}
		kV textBox = item as kV;
		if (textBox != null)
		{
			double rotation = 0.0;
			xj direction;
			IShapeCommand position;
			// Angles of 0, 90 and 270 keep the box's own bounds and only choose the text
			// direction. Any other angle keeps the text horizontal and rotates the whole box by
			// the negated angle.
			switch (textBox.hzp())
			{
				case 0:
					direction = xj.Horizontal;
					position = new DeferredKind(new PointPosition(((LayerItem)textBox).Z() - origin.Z(), origin.u() - ((LayerItem)textBox).u()), new Dimensions(textBox.M(), textBox.t()));
					break;
				case 90:
					direction = xj.TopToBottom;
					position = new DeferredKind(new PointPosition(((LayerItem)textBox).Z() - origin.Z(), origin.u() - ((LayerItem)textBox).u()), new Dimensions(textBox.M(), textBox.t()));
					break;
				case 270:
					direction = xj.BottomToTop;
					position = new DeferredKind(new PointPosition(((LayerItem)textBox).Z() - origin.Z(), origin.u() - ((LayerItem)textBox).u()), new Dimensions(textBox.M(), textBox.t()));
					break;
				// For other angles, the box is re-placed around its center before positioning. The
				// center is the mean of the two pairs of item coordinates, and the bounds from
				// textBox.Z() keep their size around it. For example, pairs 100/300 and 400/500
				// give center (200, 450), and a 100 by 40 bound then starts at (150, 430).
				default:
					{
						direction = xj.Horizontal;
						rotation = -textBox.hzp();
						PdfPoint center = new PdfPoint((((LayerItem)textBox).Z() + ((LayerItem)textBox).C()) / 2.0, (((LayerItem)textBox).y() + ((LayerItem)textBox).u()) / 2.0);
						PdfQuad bounds = textBox.Z();
						((LayerItem)textBox).Z(PdfQuad.FromEdges(center.X - bounds.Width / 2.0, center.Y - bounds.Height / 2.0, bounds.Width, bounds.Height));
						bounds = textBox.Z();
						position = new DeferredKind(new PointPosition(((LayerItem)textBox).Z() - origin.Z(), origin.u() - ((LayerItem)textBox).u()), new Dimensions(bounds.Width, bounds.Height));
						break;
					}
			}

			Wk box = new Wk(this.document, position);
			box.Rotation(rotation);

			box.ibd().Z().Z();

			ak body = box.ibe();
			// Text boxes shrink their text on overflow, unlike table frames, which grow the shape
			// to fit.
			body.Z(fk.ShrinkTextOnOverflow);
			body.Z(new PageDirection(0.0));
			body.Z(direction);
			// The box content is laid out by AddBlocks with columnStart false, so no column break
			// is added inside a text box.
			this.AddBlocks(body.ihg(), textBox.Z(), (ShapeCollection)textBox, false);
			return box;
		}
		bV table = item as bV;
		if (table != null)
		{
			return this.CreateTableFrame(table, origin);
		}
		return null;
	}

	/// <summary>
	/// Turns each group in floatingLayer into page-anchored shapes placed behind the text. When
	/// grouping is on and a group has more than one member, the group becomes one group shape, and
	/// its children are positioned relative to the group. Otherwise each member becomes its own
	/// shape. Horizontal positions are relative to the page. The vertical position is a page setup
	/// value minus the item's vertical coordinate.
	/// </summary>
	private List<NavigableNode> CreateFloatingShapes(bool grouping)
	{
		List<NavigableNode> list = new List<NavigableNode>();
		foreach (ObjectLayer group in this.floatingLayer.ipy())
		{
			if (grouping && group.iqb() > 1)
			{
				// Runs on the group before its coordinates are read for the layout.
				group.b();
				Ik layout = new Ik(new HorizontalPosition(((LayerItem)group).Z(), LengthUnit.Point, rW.Page), new BorderStyle2(this.pageSetup.igz() - ((LayerItem)group).u(), LengthUnit.Point, sj.Page), new Dimensions(group.M(), group.t()));
				layout.Z(yW.BehindText);
				layout.u(true);
				layout.C(false);
				layout.Z((int)group.hzo());
				Sk shapeGroup = new Sk(this.document, (IShapeCommand)layout);
				// The group shape takes its own extent from the layout's size, so children offset
				// from the group fall inside it.
				shapeGroup.Z(shapeGroup.Container().hll());
				foreach (LayerItem child in group.ipy())
				{
					// Children are offset relative to the group, which is why the group is passed
					// as the origin.
					DrawableBase shape = this.CreateShape(child, group);
					if (shape != null)
					{
						shapeGroup.hwx().Add(shape);
					}
				}
				list.Add(shapeGroup);
			}
			else
			{
				foreach (LayerItem child in group.ipy())
				{
					// Passing the item as its own origin gives a zero offset. The real page
					// position is applied afterwards by replacing the shape's container with the
					// page layout.
					DrawableBase shape = this.CreateShape(child, child);
					if (shape != null)
					{
						Ik layout = new Ik(new HorizontalPosition(child.Z(), LengthUnit.Point, rW.Page), new BorderStyle2(this.pageSetup.igz() - child.u(), LengthUnit.Point, sj.Page), shape.Container().hll());
						layout.Z(yW.BehindText);
						layout.u(true);
						layout.C(false);
						layout.Z((int)child.hzo());
						shape.Container(layout);
						list.Add(shape);
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Same conversion as CreateFloatingShapes, but for items collected under one paragraph. The
	/// vertical position is area.Top minus the item coordinate, relative to the paragraph rather
	/// than the page, and grouping follows options.ShapeGrouping directly.
	/// </summary>
	private List<NavigableNode> CreateAnchoredShapes(List<LayerItem> items, PdfQuad area)
	{
		List<NavigableNode> list = new List<NavigableNode>();
		foreach (ObjectLayer group in items)
		{
			if (this.options.ShapeGrouping && group.iqb() > 1)
			{
				group.b();
				Ik layout = new Ik(new HorizontalPosition(((LayerItem)group).Z(), LengthUnit.Point, rW.Page), new BorderStyle2(area.Top - ((LayerItem)group).u(), LengthUnit.Point, sj.Paragraph), new Dimensions(group.M(), group.t()));
				layout.Z(yW.BehindText);
				layout.u(true);
				layout.C(false);
				layout.Z((int)group.hzo());
				Sk shapeGroup = new Sk(this.document, (IShapeCommand)layout);
				shapeGroup.Z(shapeGroup.Container().hll());
				foreach (LayerItem child in group.ipy())
				{
					DrawableBase shape = this.CreateShape(child, group);
					if (shape != null)
					{
						shapeGroup.hwx().Add(shape);
					}
				}
				list.Add(shapeGroup);
			}
			else
			{
				foreach (LayerItem child in group.ipy())
				{
					DrawableBase shape = this.CreateShape(child, child);
					if (shape != null)
					{
						Ik layout = new Ik(new HorizontalPosition(child.Z(), LengthUnit.Point, rW.Page), new BorderStyle2(area.Top - child.u(), LengthUnit.Point, sj.Paragraph), shape.Container().hll());
						layout.Z(yW.BehindText);
						layout.u(true);
						layout.C(false);
						layout.Z((int)child.hzo());
						shape.Container(layout);
						list.Add(shape);
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Skips a null border and skips one whose color check succeeds. Otherwise it sets the side to
	/// dashed or single, with the border's color, opacity and converted width.
	/// </summary>
	private void ApplyBorder(tV border, QZ side, rZ borders)
	{
		if (border == null || border.Z().hrw())
		{
			return;
		}
		J8 style = border.jmm() ? J8.Dashed : J8.Single;
		borders.u(side, style, RO.Z(border.Z(), border.jml()), StyleMapper.Z(20.0, border.u()));
	}

	/// <summary>
	/// Appends a table to blocks, left-aligned and indented by the table's distance from area.Left,
	/// with each row set to an exact height. Cells are walked by their column span, because
	/// cellIndex advances by cell.ioy(), so a horizontally merged cell is emitted once. A
	/// vertically merged cell gets its row span, top border and content only in its first row;
	/// later rows only repeat its column span. Left and right borders go on every row piece.
	/// </summary>
	private void AddTable(ChildCollection2 blocks, PdfQuad area, bV table)
	{
		Fc grid = new Fc(this.document);
		blocks.Add(grid);
		grid.gvz().Z(StyleMapper.Z(20.0, ((LayerItem)table).Z() - area.Left));
		grid.gvz().Z(nW.Left);
		grid.gvz().Z(false);
		grid.gvz().Z(new PageDirection(0.0));
		for (int rowIndex = 0; rowIndex < table.Z().Count; rowIndex++)
		{
			mV row = table.Z()[rowIndex];
			PathElement tableRow = new PathElement(this.document);
			grid.gvy().Add(tableRow);
			tableRow.ieu().Z(new Uj(StyleMapper.Z(20.0, row.iza()), ParagraphAlignment.Exact));
			tableRow.ieu().C(false);
			tableRow.ieu().Z(false);
			int cellIndex = 0;
			while (cellIndex < row.iyz().Count)
			{
				eV cell = row.iyz()[cellIndex].gsi();
				ImageElement tableCell = new ImageElement(this.document);
				tableRow.Z().Add(tableCell);
				tableCell.hzy().Z(new kj(StyleMapper.Z(20.0, cell.M()), pj.Point));
				// A cell background is set only when the cell color check fails.
				if (!row.iyz()[cellIndex].gsf().hrw())
				{
					tableCell.hzy().Z(RO.Z(row.iyz()[cellIndex].gsf(), row.iyz()[cellIndex].gsg()));
				}
				// Cell angles of 90 and 270 become vertical text directions; any other angle stays
				// horizontal.
				switch (cell.hzp())
				{
					case 90:
						tableCell.hzy().Z(xj.TopToBottom);
						break;
					case 270:
						tableCell.hzy().Z(xj.BottomToTop);
						break;
					default:
						tableCell.hzy().Z(xj.Horizontal);
						break;
				}
				tableCell.hzy().Z(new PageDirection(0.0));
				this.ApplyBorder(cell.Z(), QZ.Left, tableCell.hzy().hex());
				this.ApplyBorder(cell.C(), QZ.Right, tableCell.hzy().hex());
				if (cell.ioq() == rowIndex)
				{
					tableCell.u(cell.iox());
					tableCell.Z(cell.ioy());
					this.ApplyBorder(cell.u(), QZ.Top, tableCell.hzy().hex());
					// A starting cell with no content object stays empty.
					if (cell.iot() != null)
					{
						this.AddBlocks(tableCell.hzx(), cell.iot().hzn(), cell.iot(), false);
					}
				}
				else
				{
					tableCell.Z(cell.ioy());
				}
				// The bottom border goes only on the last row the cell covers. For example, a cell
				// that starts on row 2 with row span 3 gets its bottom border on row 4.
				if (cell.ioq() + cell.iox() - 1 == rowIndex)
				{
					this.ApplyBorder(cell.y(), QZ.Bottom, tableCell.hzy().hex());
				}
				cellIndex += cell.ioy();
			}
		}
	}

	/// <summary>
	/// Starting at index, consumes every following text object in the span that has the same link
	/// binding, compared by reference, and writes their runs into one link element. On return,
	/// index is one past the last consumed object, which is why FillParagraph decrements it. font
	/// and format are passed by ref so the caller continues with the last values used. Text
	/// handling matches FillParagraph's non-link branch, including merging whitespace and computing
	/// character scale and spacing.
	/// </summary>
	private ShapeGroup CreateHyperlink(uV line, pV span, ref int index, ref FontDescriptor3 font, ref ParagraphFormat format)
	{
		FontBinding link = (((ObjectLayer)span)[index] as TextObject).ifv();
		ShapeGroup hyperlink = new ShapeGroup(this.document, link.jxj());
		hyperlink.Name(link.jxi());
		TextRunBuilder builder = new TextRunBuilder(this.document, hyperlink.Children(), this.options.KeepCharScaleAndSpacing);

		double remainder = 0.0;
		while (index < span.ipy().Count && (object)(((ObjectLayer)span)[index] as TextObject).ifv() == (object)link)
		{
			TextObject text = ((ObjectLayer)span)[index] as TextObject;
			font = text.ifq();
			// When the text's flag is set but the font's flag is not, a variant of the same family
			// with that flag forced is looked up. The original font is kept if none exists.
			if (text.ify() && !font.jdh())
			{
				font = OW.Z()[font.u()]?.Z(true, font.jdj()) ?? font;
			}
			// All four font slots get the same family name.
			format.t = font.u();
			format.e = font.u();
			format.m = font.u();
			format.M = font.u();
			// The font size is clamped to at least 1.
			format.A = Math.Max(1.0, text.u());
			format.y = font.jdh();
			format.I = font.jdj();
			format.g = RO.Z(text.ift());
			format.G = text.ifu();
			format.D = RO.Z(text.ifs(), text.y());
			format.H = text.ifz();
			format.N = StyleMapper.Z(2.0, text.D() - ((ShapeCollection)span).Z());
			format.c = 100;
			format.P = 0.0;
			// Whitespace branch: the space width is the font's value for character code 32,
			// defaulting to 0.6, multiplied by the text size.
			if (text.iga())
			{
				double spaceWidth = font.u(32).GetValueOrDefault(0.6) * text.u();
				index++;
				double end = ((LayerItem)text).C();
				// Merges the following whitespace objects that share font, size, color and the
				// other compared properties. end moves to each merged object's far edge. When the
				// loop stops on a different object, end holds that object's near edge, so the gap
				// before it is also filled with spaces.
				while (index < span.ipy().Count && (object)(((ObjectLayer)span)[index] as TextObject).ifv() == (object)link)
				{
					TextObject next = (TextObject)span.ipy()[index];
					end = ((LayerItem)next).Z();
					if (!next.iga() || (object)next.ifq() != (object)text.ifq() || next.u() != text.u() || next.ift() != text.ift() || next.ifu() != text.ifu() || next.ifs() != text.ifs() || next.D() != text.D())
					{
						break;
					}
					end = ((LayerItem)next).C();
					index++;
				}
				// When the span is exhausted on a non-justified line with spacing preserved, the
				// span's trailing value is added to the width.
				if (index >= span.ipy().Count && line.jos() != PdfTextAlignment.Justify && this.options.KeepCharScaleAndSpacing)
				{
					end += span.y();
				}
				this.AppendSpaceRun(builder, format, spaceWidth, end - ((LayerItem)text).Z(), ref remainder);
				// Steps back once because the inner loop already left index on the first
				// unconsumed object and the outer loop increments again.
				index--;
			}
			else
			{
				// A visible character's gap to the next object in the span becomes its letter
				// spacing. The last object in the span takes the span's trailing value instead,
				// except on justified lines.
				if (index < span.iqb() - 1)
				{
					double gap = ((LayerItem)(TextObject)((ObjectLayer)span)[index + 1]).Z() - ((LayerItem)text).C();
					if (this.options.KeepCharScaleAndSpacing && gap != 0.0)
					{
						format.P = StyleMapper.Z(20.0, gap, ref remainder);
					}
				}
				else if (line.jos() != PdfTextAlignment.Justify && this.options.KeepCharScaleAndSpacing)
				{
					format.P = StyleMapper.Z(20.0, span.y(), ref remainder);
				}
				double spacing = 0.0;
				if (this.options.KeepCharScaleAndSpacing)
				{
					FontDescriptor3 widthFont = font;
					double glyphWidth;
					if (widthFont.jdk() && text.Z().joj().HasValue)
					{
						glyphWidth = widthFont.u(text.Z().joj().Value).GetValueOrDefault(0.0);
					}
					else
					{
						glyphWidth = text.Z().jol().Select(code => widthFont.u(code).GetValueOrDefault(0.0)).Sum();
					}
					double width = glyphWidth * text.u();
					if (width != 0.0)
					{
						// Scale is the measured width divided by the natural glyph width, times
						// 100. Within 25 of 100, the rounded scale is kept and only the remainder
						// becomes spacing. For example, measured 55 over natural 50 gives scale
						// 110, and 55 − 50×110/100 leaves 0. Measured 80 over 50 gives 160, which
						// is out of range, so the scale stays 100 and all 30 becomes spacing.
						double scale = ((LayerItem)text).M() / width * 100.0;
						if (Math.Abs(100.0 - scale) <= 25.0)
						{
							int roundedScale = (int)Math.Round(scale);
							format.c = roundedScale;
							spacing = StyleMapper.Z(20.0, ((LayerItem)text).M() - width * roundedScale / 100.0, ref remainder);
						}
						else
						{
							spacing = StyleMapper.Z(20.0, ((LayerItem)text).M() - width, ref remainder);
						}
					}
				}

				// A single-code glyph is appended as one character carrying all the spacing.
				// Otherwise the spacing is divided evenly over the decoded characters.
				if (font.jdk() && text.Z().joj().HasValue)
				{
					builder.AppendChar((char)text.Z().joj().Value, format, spacing);
				}
				else
				{
					spacing = spacing / text.Z().jok().Length;
					foreach (char c in text.Z().jok())
					{
						builder.AppendChar(c, format, spacing);
					}
				}
			}
			index++;
		}
		// Pending text is flushed before the accumulated extra spacing is spread, so the last run
		// is included in the distribution.
		builder.FlushText();
		if (this.options.KeepCharScaleAndSpacing)
		{
			builder.DistributeJustifySpace();
		}
		return hyperlink;
	}

	/// <summary>
	/// Fills the vertical gap in space with empty paragraphs of exact heights, trying sizes from
	/// maxSize down to minSize and subtracting each one used. For example, 30 with sizes 12 to 6
	/// gives 12, 12 and 6, which is three paragraphs with nothing left. A leftover of at least 0.05
	/// becomes spacing after the last paragraph created. If no paragraph was created, the leftover
	/// becomes one paragraph of that height, but only when allowRemainder is set. space is updated
	/// by ref to the conversion remainder, and the return value is the number of paragraphs added.
	/// </summary>
	private int AddSpacingParagraphs(ChildCollection2 blocks, ref double space, int maxSize, int minSize, bool allowRemainder)
	{
		ParagraphFormat format;
		// Spacer paragraphs copy the format of the last paragraph with color, both flags and
		// underline cleared. With no previous paragraph, they use the default family.
		NodeChain last = blocks.LastOrDefault<ContainerNode2>() as NodeChain;
		if (last == null)
		{
			format = new ParagraphFormat();
			format.t = defaultFontFamily.Z();
			format.e = format.t;
			format.m = format.t;
			format.M = format.t;
		}
		else
		{
			format = last.hdd().Z().Z();
			format.D = ColorValue.q;
			format.I = false;
			format.y = false;
			format.g = Aj.None;
			// A family that is already registered in the document's font collection, as
			// ResolveFont does for embedded fonts, is swapped for the default family.
			if (this.document.hqz().ins(format.t) || this.document.hqz().ins(format.M) || this.document.hqz().ins(format.m) || this.document.hqz().ins(format.e))
			{
				format.t = defaultFontFamily.Z();
				format.e = format.t;
				format.m = format.t;
				format.M = format.t;
			}
		}
		aQ spacing = new aQ();
		int count = 0;
		NodeChain paragraph = null;
		for (int size = maxSize; size >= minSize; size--)
		{
			while (space >= size)
			{
				paragraph = new NodeChain(this.document);
				blocks.Add(paragraph);
				spacing.D = vZ.Exactly;
				spacing.b = size;
				spacing.O = 0.0;
				spacing.d = 0.0;
				paragraph.hdc().Z(spacing.Z());
				format.A = size;
				paragraph.hdd().Z(format.Z());
				count++;
				space -= size;
			}
		}
		// Leftovers under 0.05 are left in space for the caller to absorb.
		if (space >= 0.05)
		{
			if (paragraph == null)
			{
				if (allowRemainder)
				{
					paragraph = new NodeChain(this.document);
					blocks.Add(paragraph);
					// A single remainder paragraph uses the leftover as its font size as well,
					// clamped to at least 1.
					format.A = Math.Max(1.0, StyleMapper.Z(space));
					paragraph.hdd().Z(format.Z());
					spacing.D = vZ.Exactly;
					double remainder = 0.0;
					spacing.b = StyleMapper.Z(20.0, space, ref remainder);
					space = remainder;
					spacing.O = 0.0;
					spacing.d = 0.0;
					paragraph.hdc().Z(spacing.Z());
					count++;
				}
			}
			else
			{
				double remainder = 0.0;
				spacing.O = StyleMapper.Z(20.0, space, ref remainder);
				space = remainder;
				spacing.d = 0.0;
				paragraph.hdc().Z(spacing.Z());
			}
		}
		return count;
	}

	/// <summary>
	/// Emits spaces to cover width. count is the whole number of spaceWidth that fit. With spacing
	/// preserved and more than 3 spaces, count−1 plain spaces are added, then one space carrying
	/// width % spaceWidth as its spacing. For example, width 27 with spaceWidth 5 gives 4 plain
	/// spaces and one with 2. Otherwise, any positive width becomes one space with spacing width −
	/// spaceWidth, which can be negative. Without preserved spacing, only count plain spaces are
	/// added, and none when count is 0.
	/// </summary>
	private void AppendSpaceRun(TextRunBuilder builder, ParagraphFormat format, double spaceWidth, double width, ref double remainder)
	{
		int count = (int)(width / spaceWidth);
		if (this.options.KeepCharScaleAndSpacing)
		{
			if (count > 3)
			{
				format.P = 0.0;
				builder.AppendSpaces(count - 1, format, 0.0);
				width %= spaceWidth;
				format.P = width;
				builder.AppendSpaces(1, format, 0.0);
				return;
			}
			if (width > 0.0)
			{
				format.P = StyleMapper.Z(20.0, width - spaceWidth, ref remainder);
				builder.AppendSpaces(1, format, 0.0);
				return;
			}
		}
		else if (count > 0)
		{
			builder.AppendSpaces(count, format, 0.0);
		}
	}

	/// <summary>
	/// Turns a whitespace stretch into either spaces or a tab. Stretches of 10 or less, or of at
	/// most 3 space widths, become spaces. The firstLine argument receives spanIndex == 0. On that
	/// first span, a stretch starting before line.u() and reaching it emits a tab up to line.u()
	/// and is measured again from there. Otherwise the paragraph's existing tab stops are searched
	/// and either reused or extended with a new left stop at end. tabStops records, for each stop,
	/// the smallest start that used it.
	/// </summary>
	private void AppendTabOrSpaces(TextRunBuilder builder, FormContent paragraphFormat, ParagraphFormat format, bool keepFont, PdfQuad area, uV line, pV span, Dictionary<ic, double> tabStops, double spaceWidth, double start, double end, bool firstLine, ref double remainder)
	{
		if (!firstLine)
		{
			// Later spans shift start by the span's offset relative to line.u().
			start += ((LayerItem)span).Z() - line.u();
		}
		double width;
		while (true)
		{
			width = end - start;
			if (!(width > 10.0) || (int)(width / spaceWidth) <= 3)
			{
				this.AppendSpaceRun(builder, format, spaceWidth, width, ref remainder);
				return;
			}
			// Leaves the loop for the tab stop search unless the first-span indent case applies.
			if (!firstLine || !(start < line.u()) || !(end >= line.u()))
			{
				break;
			}
			if (keepFont)
			{
				builder.AddBreak(Tc.Tab, format);
			}
			else
			{
				ParagraphFormat tabFormat = format.Z();
				this.ResetFont(tabFormat);
				builder.AddBreak(Tc.Tab, tabFormat);
			}
			start = line.u();
		}
		double startPosition = StyleMapper.Z(20.0, start - area.Left);
		double endPosition = StyleMapper.Z(20.0, end - area.Left);
		foreach (ic stop in paragraphFormat.hpu().u())
		{
			if (stop.ivt() >= startPosition)
			{
				double limit = tabStops[stop];
				// A stretch ending before the earliest start recorded for this stop gets a new
				// stop at its end, so earlier text keeps its alignment.
				if (endPosition < limit)
				{
					ic newStop = new ic(endPosition, Wc.Left);
					paragraphFormat.hpu().Z(newStop);
					tabStops[newStop] = startPosition;
				}
				else
				{
					// A stop more than 1 unit away from the stretch's end cannot be reused, so the
					// stretch falls back to spaces.
					if (Math.Abs(endPosition - stop.ivt()) > 1.0)
					{
						this.AppendSpaceRun(builder, format, spaceWidth, width, ref remainder);
						return;
					}
					tabStops[stop] = Math.Min(limit, startPosition);
				}
				if (keepFont)
				{
					builder.AddBreak(Tc.Tab, format);
				}
				else
				{
					ParagraphFormat tabFormat = format.Z();
					this.ResetFont(tabFormat);
					builder.AddBreak(Tc.Tab, tabFormat);
				}
				// A tab already lands exactly, so any carried rounding remainder is dropped.
				remainder = 0.0;
				return;
			}
		}
		// No stop at or after the start exists, so a new left stop is added at the stretch's end.
		ic addedStop = new ic(endPosition, Wc.Left);
		paragraphFormat.hpu().Z(addedStop);
		tabStops[addedStop] = startPosition;
		if (keepFont)
		{
			builder.AddBreak(Tc.Tab, format);
		}
		else
		{
			ParagraphFormat tabFormat = format.Z();
			this.ResetFont(tabFormat);
			builder.AddBreak(Tc.Tab, tabFormat);
		}
		remainder = 0.0;
	}

	/// <summary>
	/// Sets the paragraph's indents, alignment and line spacing from the line, then feeds every
	/// span's text objects into a TextRunBuilder over the paragraph's content. Link objects are
	/// handed to CreateHyperlink. Tabs are allowed only for Left and Justify lines, and only when
	/// useTabs is set. Each span restarts the rounding remainder and the current font.
	/// </summary>
	private void FillParagraph(NodeChain paragraph, PdfQuad area, uV line, bool useTabs)
	{
		FontDescriptor3 font = null;
		bool tabsEnabled = false;
		aQ spacing = paragraph.hdc().Z().Z();
		spacing.E = 0.0;
		spacing.v = false;

		switch (line.jos())
		{
			case PdfTextAlignment.Left:
			case PdfTextAlignment.Justify:
				spacing.E = StyleMapper.Z(20.0, line.Z() - line.u());
				tabsEnabled = useTabs;
				spacing.U = StyleMapper.Z(20.0, line.u() - area.Left);
				// A line with one span gets −1 for this value, so only multi-span lines compute it
				// from area.Right. Justified lines subtract one extra unit.
				if (line.ipy().Count == 1)
				{
					spacing.k = -1.0;
				}
				else if (line.jos() == PdfTextAlignment.Left)
				{
					spacing.k = StyleMapper.Z(20.0, area.Right - line.C());
					spacing.egg = nW.Left;
				}
				else
				{
					spacing.k = StyleMapper.Z(20.0, area.Right - line.C() - 1.0);
					spacing.egg = nW.Justify;
				}
				break;
			case PdfTextAlignment.Right:
				spacing.U = StyleMapper.Z(20.0, line.u() - area.Left);
				spacing.k = StyleMapper.Z(20.0, area.Right - line.C());
				spacing.egg = nW.Right;
				break;
			case PdfTextAlignment.Center:
				spacing.U = StyleMapper.Z(20.0, line.u() - area.Left);
				spacing.k = StyleMapper.Z(20.0, area.Right - line.C());
				spacing.egg = nW.Center;
				break;
		}
		// A positive line value selects multiple spacing, computed with 240. Zero or negative
		// selects exact spacing from its absolute value, computed with 20.
		if (line.y() > 0.0)
		{
			spacing.D = vZ.Multiple;
			spacing.b = StyleMapper.Z(240.0, line.y());
		}
		else
		{
			spacing.D = vZ.Exactly;
			spacing.b = StyleMapper.Z(20.0, Math.Abs(line.y()));
		}
		paragraph.hdc().Z(spacing);

		ParagraphFormat format = new ParagraphFormat();
		font = null;
		TextRunBuilder builder = new TextRunBuilder(this.document, paragraph.Z(), this.options.KeepCharScaleAndSpacing);

		Dictionary<ic, double> tabStops = null;
		if (tabsEnabled)
		{
			tabStops = new Dictionary<ic, double>();
		}
		for (int spanIndex = 0; spanIndex < line.ipy().Count; spanIndex++)
		{
			pV span = line.ipy()[spanIndex] as pV;

			double remainder = 0.0;
			font = null;
			for (int index = 0; index < span.ipy().Count; index++)
			{
				TextObject text = ((ObjectLayer)span)[index] as TextObject;
				// Link objects are consumed as a block by CreateHyperlink. The decrement cancels
				// the loop's increment because index already points past the link.
				if (text.ifv() != null)
				{
					builder.AddElement(this.CreateHyperlink(line, span, ref index, ref font, ref format));
					index--;
				}
				else
				{
					font = text.ifq();
					if (text.ify() && !font.jdh())
					{
						font = OW.Z()[font.u()]?.Z(true, font.jdj()) ?? font;
					}
					format.t = font.u();
					format.e = font.u();
					format.m = font.u();
					format.M = font.u();
					format.A = Math.Max(1.0, text.u());
					format.y = font.jdh();
					format.I = font.jdj();
					format.g = RO.Z(text.ift());
					format.G = text.ifu();
					format.D = RO.Z(text.ifs(), text.y());
					format.H = text.ifz();
					format.N = StyleMapper.Z(2.0, text.D() - ((ShapeCollection)span).Z());
					format.c = 100;
					format.P = 0.0;
					if (text.iga())
					{
						// Whitespace handling matches CreateHyperlink. The difference is that a
						// merged stretch ending before the line's right edge may become a tab
						// through AppendTabOrSpaces.
						double spaceWidth = font.u(32).GetValueOrDefault(0.6) * text.u();
						index++;
						double end = ((LayerItem)text).C();
						for (; index < span.ipy().Count; index++)
						{
							TextObject next = (TextObject)span.ipy()[index];
							end = ((LayerItem)next).Z();
							if (!next.iga() || (object)next.ifq() != (object)text.ifq() || next.u() != text.u() || next.ift() != text.ift() || next.ifu() != text.ifu() || next.ifs() != text.ifs() || next.D() != text.D())
							{
								break;
							}
							end = ((LayerItem)next).C();
						}
						if (index >= span.ipy().Count && line.jos() != PdfTextAlignment.Justify && this.options.KeepCharScaleAndSpacing)
						{
							end += span.y();
						}
						if (tabsEnabled && end < line.C())
						{
							this.AppendTabOrSpaces(builder, paragraph.hdc(), format, font.jcj(), area, line, span, tabStops, spaceWidth, ((LayerItem)text).Z(), end, spanIndex == 0, ref remainder);
						}
						else
						{
							this.AppendSpaceRun(builder, format, spaceWidth, end - ((LayerItem)text).Z(), ref remainder);
						}
						// Steps back because the merge loop leaves index on the first object it
						// did not consume.
						index--;
					}
					else
					{
						if (index < span.iqb() - 1)
						{
							double gap = ((LayerItem)(TextObject)((ObjectLayer)span)[index + 1]).Z() - ((LayerItem)text).C();
							if (this.options.KeepCharScaleAndSpacing && gap != 0.0)
							{
								format.P = StyleMapper.Z(20.0, gap, ref remainder);
							}
						}
						else if (line.jos() != PdfTextAlignment.Justify && this.options.KeepCharScaleAndSpacing)
						{
							format.P = StyleMapper.Z(20.0, span.y(), ref remainder);
						}
						double charSpacing = 0.0;
						if (this.options.KeepCharScaleAndSpacing)
						{
							double glyphWidth;
							if (font.jdk() && text.Z().joj().HasValue)
							{
								glyphWidth = font.u(text.Z().joj().Value).GetValueOrDefault(0.0);
							}
							else
							{
								glyphWidth = text.Z().jol().Select(code => font.u(code).GetValueOrDefault(0.0)).Sum();
							}
							double width = glyphWidth * text.u();
							if (width != 0.0)
							{
								// Same scale rule as CreateHyperlink: within 25 of 100 the rounded
								// scale is kept and the residual becomes spacing, otherwise scale
								// 100 and the full difference.
								double scale = ((LayerItem)text).M() / width * 100.0;
								if (Math.Abs(100.0 - scale) <= 25.0)
								{
									int roundedScale = (int)Math.Round(scale);
									format.c = roundedScale;
									charSpacing = StyleMapper.Z(20.0, ((LayerItem)text).M() - width * roundedScale / 100.0, ref remainder);
								}
								else
								{
									charSpacing = StyleMapper.Z(20.0, ((LayerItem)text).M() - width, ref remainder);
								}
							}
						}
						if (font.jdk() && text.Z().joj().HasValue)
						{
							builder.AppendChar((char)text.Z().joj().Value, format, charSpacing);
							// Single-code glyphs skip the per-character split below.
							continue;
						}
						charSpacing = charSpacing / text.Z().jok().Length;
						foreach (char c in text.Z().jok())
						{
							builder.AppendChar(c, format, charSpacing);
						}
					}
				}
			}
		}
		builder.FlushText();
		if (this.options.KeepCharScaleAndSpacing)
		{
			builder.DistributeJustifySpace();
		}
		// After the runs, the last format is cleaned and stored on the paragraph. Its font is
		// reset unless the last font passes its check, and underline, flag, scale and spacing are
		// restored to neutral values.
		if (format != null)
		{
			if (font == null || !font.jcj())
			{
				this.ResetFont(format);
			}
			format.g = Aj.None;
			format.G = false;
			format.c = 100;
			format.P = 0.0;
			paragraph.hdd().Z(format.Z());
		}
	}

	/// <summary>
	/// Replaces all four font slots with the default family's variant matching the format's two
	/// flags, taken as false when unset. If no variant matches, another variant of the family is
	/// used.
	/// </summary>
	private void ResetFont(ParagraphFormat format)
	{
		FontDescriptor3 descriptor = defaultFontFamily.Z(format.y.GetValueOrDefault(), format.I.GetValueOrDefault()) ?? defaultFontFamily.gza();
		format.t = descriptor.u();
		format.e = descriptor.u();
		format.m = descriptor.u();
		format.M = descriptor.u();
	}

	/// <summary>
	/// Lays out the items of a column or text box in order. For each item, the gap since the
	/// previous item, or since area.Top for the first, is filled with spacer paragraphs, and what
	/// is left becomes before-spacing or shifts the item. When columnStart is set, the first
	/// paragraph created carries a column break, and only once. In column groups with anchoring
	/// enabled, floating items in the band around each line become shapes inside that line's
	/// paragraph.
	/// </summary>
	private void AddBlocks(ChildCollection2 blocks, PdfQuad area, ShapeCollection group, bool columnStart)
	{
		bool isColumns = group.ipx() != null && group.ipx().ipw() == SO.Columns;
		List<LayerItem> anchored = new List<LayerItem>();
		for (int i = 0; i < group.iqb(); i++)
		{
			LayerItem item = ((ObjectLayer)group)[i];
			double space;
			if (i > 0)
			{
				space = ((ObjectLayer)group)[i - 1].y() - item.u();
			}
			else
			{
				space = area.Top - item.u();
			}
			int added = 0;
			if (space >= 0.05)
			{
				if (!isColumns)
				{
					// A remainder paragraph is allowed only when the item is not a line, because a
					// line's own paragraph absorbs the leftover as before-spacing. At a column
					// start the remainder is allowed so the break has a paragraph to sit in.
					added = this.AddSpacingParagraphs(blocks, ref space, 12, 6, !(item is uV));
				}
				else
				{
					added = this.AddSpacingParagraphs(blocks, ref space, 12, 6, columnStart || !(item is uV));
					if (columnStart && added > 0)
					{
						// Counting back by added reaches the first spacer paragraph just created,
						// which receives the break.
						NodeChain first = (NodeChain)blocks[blocks.Count - added];
						first.Z().Add(new N8(this.document, Tc.ColumnBreak));
						columnStart = false;
					}
				}
			}
			double offset = 0.0;
			// A gap under 0.05, including a negative overlap, is moved entirely into the item's
			// coordinates. A larger gap is converted, and its rounding remainder shifts the item
			// so later gaps stay consistent.
			if (space < 0.05)
			{
				offset = space;
				space = 0.0;
			}
			else
			{
				space = StyleMapper.Z(20.0, space, ref offset);
			}
			item.u(item.u() + offset);
			item.y(item.y() + offset);
			uV line = item as uV;
			if (line != null)
			{
				NodeChain paragraph = new NodeChain(this.document);
				blocks.Add(paragraph);
				paragraph.hdc().U(space);
				paragraph.hdc().y(0.0);
				if (columnStart)
				{
					paragraph.Z().Add(new N8(this.document, Tc.ColumnBreak));
					columnStart = false;
				}
				if (this.options.ShapeAnchoring & isColumns)
				{
					// Anchoring starts only after the first item or after spacers were added. The
					// band runs down to the area bottom for the last item, or to the next item
					// when that item is not a line.
					if (i > 0 || added > 0)
					{
						double below = 0.0;
						if (i == group.iqb() - 1)
						{
							below = ((LayerItem)line).y() - area.Bottom;
						}
						else if (!(((ObjectLayer)group)[i + 1] is uV))
						{
							below = ((LayerItem)line).y() - ((ObjectLayer)group)[i + 1].u();
						}
						PdfQuad anchorArea = PdfQuad.FromEdges(area.Left, ((LayerItem)line).u() + space, area.Width, -line.t() - space - below);
						// Items found in the band are converted with this band as their area and
						// added to the paragraph. The shared list is cleared for the next line.
						if (this.floatingLayer.Z(anchored, anchorArea, false, false) > 0)
						{
							this.floatingLayer.u(anchored);
							foreach (NavigableNode element in this.CreateAnchoredShapes(anchored, anchorArea))
							{
								paragraph.Z().Add(element);
							}
							anchored.Clear();
						}
					}
				}
				this.FillParagraph(paragraph, area, line, true);
			}
			else
			{
				bV table = item as bV;
				if (table != null)
				{
					// A table starting a column is preceded by a paragraph with exact height 1 and
					// zero spacing that carries the column break.
					if (columnStart)
					{
						NodeChain breakParagraph = new NodeChain(this.document);
						blocks.Add(breakParagraph);
						breakParagraph.hdc().Z(vZ.Exactly);
						breakParagraph.hdc().u(1.0);
						breakParagraph.hdc().U(0.0);
						breakParagraph.hdc().y(0.0);
						breakParagraph.Z().Add(new N8(this.document, Tc.ColumnBreak));
						columnStart = false;
					}
					// Tables take the converted gap as a downward shift, since they have no
					// paragraph spacing to hold it.
					item.u(item.u() + space);
					item.y(item.y() + space);
					this.AddTable(blocks, area, table);
				}
			}
		}
	}

	/// <summary>
	/// Writes the page body's items into the document's last section, top to bottom. A column group
	/// gets its own continuous section with one column per member and widths and gaps taken from
	/// the members. Other items go into a single-column section, and a new continuous one is opened
	/// whenever the current section has several columns. Gap handling and anchoring follow
	/// AddBlocks, with the band spanning the page width.
	/// </summary>
	private void AddPageContent(ShapeCollection page)
	{
		LayoutBlock section = this.document.Z().LastOrDefault<LayoutBlock>();

		List<LayerItem> anchored = new List<LayerItem>();
		for (int i = 0; i < page.iqb(); i++)
		{
			LayerItem item = ((ObjectLayer)page)[i];
			double space;
			if (i > 0)
			{
				space = ((ObjectLayer)page)[i - 1].y() - item.u();
			}
			else
			{
				space = ((LayerItem)page).u() - item.u();
			}
			ShapeCollection columns = item as ShapeCollection;

			if (columns != null && columns.ipw() == SO.Columns)
			{
				double shift = 0.0;
				if (space >= 0.05)
				{
					// With a multi-column section open, the spacers go into a new one-column
					// section. Otherwise they go into the current one. If none fit there but a
					// paragraph exists, the leftover is added to that paragraph's after-spacing.
					if (section.ibv().igv().Count > 1)
					{
						section = new LayoutBlock(this.document);
						this.document.Z().Add(section);
						section.Z(this.pageSetup.igx());
						section.ibv().Z(new dj(1));
						section.ibv().Z(Gc.Continuous);

						this.AddSpacingParagraphs(section.ibu(), ref space, 12, 6, true);
					}
					else
					{
						NodeChain last = section.ibu().LastOrDefault<ContainerNode2>() as NodeChain;
						if (this.AddSpacingParagraphs(section.ibu(), ref space, 12, 6, last == null) == 0 && last != null)
						{
							double remainder = 0.0;
							last.hdc().y(last.hdc().hqe() + StyleMapper.Z(20.0, space, ref remainder));
							space = remainder;
						}
					}
					// A new continuous section always follows for the columns, and the leftover
					// gap shifts the column group down.
					shift = space;
					section = new LayoutBlock(this.document);
					this.document.Z().Add(section);
					section.Z(this.pageSetup.igx());
					section.ibv().Z(Gc.Continuous);
				}
				else
				{
					// Without a gap, the first item reuses the page's section and later ones open
					// a new continuous section.
					shift = space;
					if (i > 0)
					{
						section = new LayoutBlock(this.document);
						this.document.Z().Add(section);
						section.Z(this.pageSetup.igx());
						section.ibv().Z(Gc.Continuous);
					}
				}

				((LayerItem)columns).u(((LayerItem)columns).u() + shift);
				((LayerItem)columns).y(((LayerItem)columns).y() + shift);

				section.ibv().Z(new dj(columns.ipy().Count));

				section.ibv().igv().Z(false);

				dj columnSettings = section.ibv().igv();
				for (int c = 0; c < columns.ipy().Count; c++)
				{
					ShapeCollection column = columns.ipy()[c] as ShapeCollection;

					((LayerItem)column).u(((LayerItem)columns).u());
					((LayerItem)column).y(((LayerItem)columns).y());

					// Each column's width comes from its member. The gap is the next member's near
					// edge minus this member's far edge, and the last column gets 0.
					columnSettings[c].u(StyleMapper.Z(20.0, column.M()));

					if (c < columns.ipy().Count - 1)
					{
						columnSettings[c].Z(StyleMapper.Z(20.0, columns.ipy()[c + 1].Z() - ((LayerItem)column).C()));
					}
					else
					{
						columnSettings[c].Z(0.0);
					}

					// Every column after the first starts with a column break, because columnStart
					// is c > 0.
					this.AddBlocks(section.ibu(), column.hzn(), column, c > 0);

					// The group's lower value takes the minimum over the columns' last items, so
					// the next item's gap is measured from there.
					if (column.iqb() > 0)
					{
						((LayerItem)columns).y(Math.Min(((LayerItem)columns).y(), ((ObjectLayer)column)[column.iqb() - 1].y()));
					}
				}
			}
			else
			{
				if (section.ibv().igv().Count > 1)
				{
					section = new LayoutBlock(this.document);
					this.document.Z().Add(section);

					section.Z(this.pageSetup.igx());
					section.ibv().Z(new dj(1));
					section.ibv().Z(Gc.Continuous);
				}

				if (space >= 0.05)
				{
					this.AddSpacingParagraphs(section.ibu(), ref space, 12, 6, !(item is uV));
				}

				double offset = 0.0;
				if (space < 0.05)
				{
					offset = space;
					space = 0.0;
				}
				else
				{
					space = StyleMapper.Z(20.0, space, ref offset);
				}

				item.u(item.u() + offset);
				item.y(item.y() + offset);

				uV line = item as uV;
				if (line != null)
				{
					NodeChain paragraph = new NodeChain(this.document);

					paragraph.hdc().U(space);
					paragraph.hdc().y(0.0);

					section.ibu().Add(paragraph);

					if (this.options.ShapeAnchoring)
					{
						double below = 0.0;
						if (i == page.iqb() - 1)
						{
							below = ((LayerItem)line).y() - ((LayerItem)page).y();
						}
						else if (!(((ObjectLayer)page)[i + 1] is uV))
						{
							below = ((LayerItem)line).y() - ((ObjectLayer)page)[i + 1].u();
						}
						PdfQuad anchorArea = PdfQuad.FromEdges(((LayerItem)page).Z(), ((LayerItem)line).u() + space, page.M(), -line.t() - space - below);
						if (this.floatingLayer.Z(anchored, anchorArea, true, true) > 0)
						{
							this.floatingLayer.u(anchored);
							foreach (NavigableNode element in this.CreateAnchoredShapes(anchored, anchorArea))
							{
								paragraph.Z().Add(element);
							}
							anchored.Clear();
						}
					}

					this.FillParagraph(paragraph, page.hzn(), line, true);
				}
				else
				{
					bV table = item as bV;
					if (table != null)
					{
						item.u(item.u() + space);
						item.y(item.y() + space);
						this.AddTable(section.ibu(), page.hzn(), table);
					}
				}
			}
		}
	}

	/// <summary>
	/// Puts a rectangle filled with color behind the text, sized from the page setup and positioned
	/// at the page origin. It lives in a new default header, which replaces all of the section's
	/// existing headers.
	/// </summary>
	private void SetPageBackground(LayoutBlock section, ColorValue color)
	{
		NodeChain paragraph = new NodeChain(this.document);

		paragraph.hdd().C(1.0);
		Ik layout = new Ik(new HorizontalPosition(0.0, LengthUnit.Point, rW.Page), new BorderStyle2(0.0, LengthUnit.Point, sj.Page), new Dimensions(this.pageSetup.C(), this.pageSetup.igz()));
		layout.Z(yW.BehindText);
		layout.Z(0);

		Wk rectangle = new Wk(this.document, layout);
		rectangle.ibd().Z().Z();
		rectangle.State().Z(color);

		paragraph.Z().Add(rectangle);

		KW header = new KW(this.document, JW.HeaderDefault);
		header.hcd().Add(paragraph);

		section.ibx().Clear();
		section.ibx().Add(header);

		section.ibv().igp().y(0.0);
	}

	/// <summary>
	/// Converts a PDF document into a Docx representation using the specified save options.
	/// </summary>
	/// <param name="source">The PDF document to convert.</param>
	/// <param name="options">The options that control how the PDF is converted to Docx format.</param>
	/// <returns>The document model holding the Docx content generated from the PDF document.</returns>
	public static DocumentModel ConvertDocument(PdfDocument source, DocxSaveOptions options)
	{
		// Copies Title, Author, Subject and Keywords when present, and the creation and
		// modification dates converted to UTC with a fixed format string.
		DocumentModel document = new DocumentModel();
		if (source.Info.Title != null)
		{
			document.hqq().Z()[SautinSoft.Document.BuiltInDocumentProperty.Title] = source.Info.Title;
		}
		if (source.Info.Author != null)
		{
			document.hqq().Z()[SautinSoft.Document.BuiltInDocumentProperty.Author] = source.Info.Author;
		}
		if (source.Info.Subject != null)
		{
			document.hqq().Z()[SautinSoft.Document.BuiltInDocumentProperty.Subject] = source.Info.Subject;
		}
		DateTimeOffset? date = source.Info.CreationDate;
		if (date.HasValue)
		{
			document.hqq().Z()[SautinSoft.Document.BuiltInDocumentProperty.DateContentCreated] = date.Value.ToUniversalTime().ToString(StringLookup.Z(-1718119535));
		}
		date = source.Info.ModificationDate;
		if (date.HasValue)
		{
			document.hqq().Z()[SautinSoft.Document.BuiltInDocumentProperty.DateLastSaved] = date.Value.ToUniversalTime().ToString(StringLookup.Z(-1718119535));
		}
		if (source.Info.Keywords != null)
		{
			document.hqq().Z()[SautinSoft.Document.BuiltInDocumentProperty.Keywords] = source.Info.Keywords;
		}
		// One converter serves every page; ConvertDocument resets its per-page fields each time.
		PdfToDocxConverter converter = new PdfToDocxConverter(document, options);
		document.hql().y(0.0);
		document.hql().U(0.0);
		document.hqr().u(14);
		int pageTotal = 0;
		int pageCount = source.Pages.Count;
		int firstPage;
		int lastPage;
		// Without SelectedPages, the range runs from PageIndex to PageIndex + PageCount − 1,
		// clipped to the last page. The sum is taken in long so a very large PageCount cannot
		// overflow. For example, 10 pages with index 8 and count 5 give pages 8 to 9, a total of
		// 2.
		if (options.SelectedPages == null || options.SelectedPages.Length < 1)
		{
			firstPage = options.PageIndex;
			lastPage = (int)Math.Min((long)options.PageIndex + options.PageCount - 1, pageCount - 1);
			pageTotal = lastPage - firstPage + 1;
		}
		else
		{
			// With SelectedPages, the loop covers the smallest to the largest in-range entry, and
			// the total counts the entries below pageCount.
			firstPage = Math.Max(0, options.SelectedPages.Min());
			lastPage = Math.Min(pageCount - 1, options.SelectedPages.Where(p => p < pageCount).Max());
			pageTotal = options.SelectedPages.Where(p => p < pageCount).Count();
		}
		// Fonts resolve once per PDF font object; the map is shared by every page's renderer.
		Dictionary<PdfBasicFont, FontDescriptor3> fontMap = new Dictionary<PdfBasicFont, FontDescriptor3>();
		Func<PdfBasicFont, FontDescriptor3> resolveFont = font => ResolveFont(font, options, document, fontMap);

		using (PatternShaderCache shaderCache = new PatternShaderCache())
		{
			int pageNumber = 0;
			for (int pageIndex = firstPage; pageIndex <= lastPage; pageIndex++)
			{
				// Pages outside the selection are skipped and do not advance pageNumber.
				if (options.SelectedPages == null || options.SelectedPages.Length == 0 || options.SelectedPages.Contains(pageIndex))
				{
					PdfPage page = source.Pages[pageIndex];
					PdfSize pageSize = page.Size;

					SkiaContentRenderer renderer = SkiaContentRenderer.Render((PdfContentGroup)page.Content, null, page.Transform, true, options.PreserveImages, options.PreserveGraphics, options.ShowInvisibleText, shaderCache, resolveFont);

					List<LayerItem> found = new List<LayerItem>();
					// Only link annotations with a destination, or with a web, page-view or
					// open-file action, are bound. Text found under the bounds gets the binding,
					// and so do images and paths when AllowGraphicHyperlinks is set, using 0.95
					// for both thresholds.
					foreach (PdfLinkAnnotation annotation in page.Annotations.OfType<PdfLinkAnnotation>().Where(a => a.Destination != null || a.Actions.Any(action => action is PdfOpenWebLinkAction || action is PdfGoToPageViewAction || action is PdfOpenFileAction)))
					{
						FontBinding binding = new FontBinding(annotation, PdfQuad.FromRectangle(annotation.Bounds));
						if (renderer.GetHorizontalLines().Z(found, binding.Z(), true, true) > 0)
						{
							foreach (TextObject text in found.OfType<TextObject>())
							{
								text.Z(binding);
							}
						}
						if (options.AllowGraphicHyperlinks)
						{
							if (renderer.GetImageLayer().Z(found, binding.Z(), true, true, 0.949999988079071, 0.949999988079071) > 0)
							{
								foreach (LayerItem item in found)
								{
									((ContextHolder)item).SetBinding(binding);
								}
							}
							if (renderer.GetPathLayer().Z(found, binding.Z(), true, true, 0.949999988079071, 0.949999988079071) > 0)
							{
								foreach (LayerItem item in found)
								{
									((PathShape)item).Owner(binding);
								}
							}
						}
					}

					PdfIndirectObject indirect = page.GetDictionary().Indirect;
					string bookmarkName;
					// A page without an indirect object gets no bookmark. Otherwise the name is
					// formatted from the object and generation numbers.
					if (indirect == null)
					{
						bookmarkName = null;
					}
					else
					{
						bookmarkName = string.Format(StringLookup.Z(-1718461621), indirect.Id.ObjectNumber, indirect.Id.GenerationNumber);
					}

					double backgroundOpacity;
					// The page background color and opacity are detected here. The background is
					// applied later only when it is not empty and not white.
					PdfColor background = BO.Z(renderer, pageSize, out backgroundOpacity);
					BO.Z(renderer);
					if (options.PreserveImages)
					{
						if (options.OptimizeImages)
						{
							BO.u(renderer);
						}
						if (options.RasterizeVectorGraphics)
						{
							BO.C(renderer);
						}
					}
					BO.Z(renderer, pageSize, true);
					LayoutBlock section = document.Z().LastOrDefault<LayoutBlock>();

					// The first page opens a continuous section. Later pages open a section
					// starting on a new page. If the previous section had headers, the new one
					// gets an empty default header of its own, so a background header does not
					// carry over.
					if (section == null)
					{
						section = new LayoutBlock(document);
						section.ibv().Z(Gc.Continuous);
					}
					else
					{
						bool hasHeaders = section.ibx().Count > 0;
						section = new LayoutBlock(document);
						section.ibv().Z(Gc.NextPage);
						if (hasHeaders)
						{
							KW header = new KW(document, JW.HeaderDefault);
							section.ibx().Add(header);
						}
					}

					document.Z().Add(section);
					aZ pageSetup = converter.pageSetup = section.ibv();

					// Page width and height come from the PDF page size, and a page wider than
					// tall is marked landscape.
					pageSetup.C(StyleMapper.Z(20.0, pageSize.Width));
					pageSetup.u(StyleMapper.Z(20.0, pageSize.Height));
					if (pageSize.Width > pageSize.Height)
					{
						pageSetup.u(VZ.Landscape);
					}

					// The margins come from a copy when one is found, otherwise from the page
					// setup itself. Three margin values are zeroed before the content is measured.
					SZ margins = SZ.Z(pageSetup.igt(), pageSetup.ign());
					if (margins != null)
					{
						margins = margins.hrj();
						pageSetup.Z(margins);
					}
					else
					{
						margins = pageSetup.igp();
					}
					margins.C(0.0);
					margins.u(0.0);
					margins.y(0.0);
					if (!background.hrw() && !BO.Z(background, PdfColors.White))
					{
						converter.SetPageBackground(section, RO.Z(background, backgroundOpacity));
					}
					double edge;
					// Each page starts with an empty floating layer.
					converter.floatingLayer = new ObjectLayer();
					switch (options.LayoutMode)
					{
						// Flowing mode: images go to the floating layer, tables are optionally
						// detected, and the text lines, including rotated ones, are built into a
						// body. The margins shrink to the body's bounds, and the body is then
						// stretched to those margins. Outer column edges align with the body, and
						// inner columns are widened by 0.05.
						case DocxLayoutMode.Flowing:
							{
								converter.floatingLayer.u(renderer.GetImageLayer());
								BO.Z(renderer.GetTextLayer(), converter.floatingLayer);
								if (options.DetectTables)
								{
									List<bV> tables = BO.Z(renderer, converter.floatingLayer, 0.6);
									if (tables.Count > 0)
									{
										List<bV> tableLines = BO.Z(tables);
										List<bV> tableShapes = BO.Z(tables, converter.floatingLayer);
										converter.floatingLayer.ipy().AddRange(tableLines);
										converter.floatingLayer.ipy().AddRange(tableShapes);
										renderer.GetHorizontalLines().ipy().AddRange(tables);
									}
								}
								BO.Z(renderer, false, 0.6);
								converter.floatingLayer.u(renderer.GetPathLayer());
								BO.Z(BO.Z(renderer.GetRotated90Lines(), 0.0, 6.0, false, false, true, 90, converter.floatingLayer, 0.6), 90, double.MinValue, converter.floatingLayer);
								BO.Z(BO.Z(renderer.GetRotated270Lines(), 0.0, 6.0, false, false, true, 270, converter.floatingLayer, 0.6), 270, double.MinValue, converter.floatingLayer);

								ShapeCollection body = BO.Z(renderer.GetHorizontalLines(), 0.0, 6.0, true, true, false, 0, converter.floatingLayer, 0.6);

								if (body.iqb() > 0)
								{
									((LayerItem)body).Z(edge = Math.Min(margins.U(), StyleMapper.Z(20.0, ((LayerItem)body).Z())));
									margins.U(edge);
									margins.b(Math.Min(margins.b(), StyleMapper.Z(20.0, pageSetup.C() - ((LayerItem)body).C())));
									((LayerItem)body).C(pageSetup.C() - margins.b());
									margins.D(Math.Min(margins.D(), StyleMapper.Z(20.0, pageSetup.igz() - ((LayerItem)body).u())));
									((LayerItem)body).u(pageSetup.igz() - margins.D());
									((LayerItem)body).y(0.0);
									margins.Z(0.0);
									foreach (ShapeCollection columns in body.ipy().Where(q => (q as ShapeCollection)?.ipw() == SO.Columns))
									{
										for (int k = 0; k < columns.ipy().Count; k++)
										{
											ShapeCollection column = ((ObjectLayer)columns)[k] as ShapeCollection;
											if (k == 0)
											{
												((LayerItem)column).Z(((LayerItem)body).Z());
											}
											if (k == columns.ipy().Count - 1)
											{
												((LayerItem)column).C(((LayerItem)body).C());
											}
											else
											{
												((LayerItem)column).C(((LayerItem)column).C() + 0.05);
											}
											((LayerItem)column).u(((LayerItem)body).u());
											((LayerItem)column).y(((LayerItem)body).y());
										}
									}
								}

								// With grouping, the layer is replaced by a grouped layer. Without
								// it, all items are wrapped in a single layer, so
								// CreateFloatingShapes sees one group.
								if (options.ShapeGrouping)
								{
									ObjectLayer grouped = converter.floatingLayer.Z(2.0);
									converter.floatingLayer.iqf();
									converter.floatingLayer = grouped;
								}
								else
								{
									ObjectLayer single = new ObjectLayer();
									single.u(converter.floatingLayer);
									converter.floatingLayer = new ObjectLayer();
									converter.floatingLayer.Z((LayerItem)single);
								}

								converter.AddPageContent(body);

								// Space left below the last body item is taken off the margin of
								// every section created for this page.
								if (body.iqb() > 0)
								{
									double unused = ((LayerItem)body).y() - body.ipy().Last<LayerItem>().y();
									if (unused > 0.05)
									{
										for (int s = document.Z().IndexOf(section); s < document.Z().Count; s++)
										{
											SZ sectionMargins = document.Z()[s].ibv().igp();
											sectionMargins.Z(StyleMapper.Z(20.0, sectionMargins.Z() - unused));
										}
									}
								}

								// Each section of this page except the last gets a trailing empty
								// paragraph.
								for (int s = document.Z().IndexOf(section); s < document.Z().Count - 1; s++)
								{
									document.Z()[s].ibu().Add(new NodeChain(document));
								}
								NodeChain target = null;
								// Floating shapes and the bookmark go into the first paragraph
								// found from this page's section onward. If none exists, a new
								// paragraph is appended to the page's section.
								for (int s = document.Z().IndexOf(section); s < document.Z().Count && target == null; s++)
								{
									target = document.Z()[s].ibu().Z(true, new Category[]
									{
										Category.Paragraph
									}).FirstOrDefault<Document2>() as NodeChain;
								}
								if (target == null)
								{
									target = new NodeChain(document);
									section.ibu().Add(target);
								}
								List<NavigableNode> shapes = converter.CreateFloatingShapes(options.ShapeGrouping);
								if (shapes.Count > 0)
								{
									foreach (NavigableNode shape in shapes)
									{
										target.Z().Add(shape);
									}
								}
								if (!string.IsNullOrEmpty(bookmarkName))
								{
									// The bookmark pair is inserted at the front of the target
									// paragraph, ahead of the shapes.
									target.Z().Insert(0, new NamedReference(document, bookmarkName));
									target.Z().Insert(1, new IndexReference(document, bookmarkName));
								}
								break;
							}
						// Continuous mode: no table detection. The body is processed further once
						// built, and the shapes go into a new paragraph at the end of the section.
						case DocxLayoutMode.Continuous:
							{
								converter.floatingLayer.u(renderer.GetImageLayer());
								BO.Z(renderer.GetTextLayer(), converter.floatingLayer);
								BO.Z(renderer, false, 0.6);
								converter.floatingLayer.u(renderer.GetPathLayer());

								ShapeCollection body = BO.Z(renderer.GetHorizontalLines(), 0.0, 6.0, true, true, false, 0, converter.floatingLayer, 0.6);

								if (body.iqb() > 0)
								{
									((LayerItem)body).Z(edge = Math.Min(margins.U(), StyleMapper.Z(20.0, ((LayerItem)body).Z())));
									margins.U(edge);
									margins.b(Math.Min(margins.b(), StyleMapper.Z(20.0, pageSetup.C() - ((LayerItem)body).C())));
									((LayerItem)body).C(pageSetup.C() - margins.b());
									margins.D(Math.Min(margins.D(), StyleMapper.Z(20.0, pageSetup.igz() - ((LayerItem)body).u())));
									((LayerItem)body).u(pageSetup.igz() - margins.D());
									((LayerItem)body).y(0.0);
									margins.Z(0.0);
									BO.Z(body, 0, 2.0, converter.floatingLayer);
								}

								BO.Z(BO.Z(renderer.GetRotated90Lines(), 0.0, 6.0, false, false, true, 90, converter.floatingLayer, 0.6), 90, double.MinValue, converter.floatingLayer);
								BO.Z(BO.Z(renderer.GetRotated270Lines(), 0.0, 6.0, false, false, true, 270, converter.floatingLayer, 0.6), 270, double.MinValue, converter.floatingLayer);
								if (options.ShapeGrouping)
								{
									ObjectLayer grouped = converter.floatingLayer.Z(2.0);
									converter.floatingLayer.iqf();
									converter.floatingLayer = grouped;
								}
								else
								{
									ObjectLayer single = new ObjectLayer();
									single.u(converter.floatingLayer);
									converter.floatingLayer = new ObjectLayer();
									converter.floatingLayer.Z((LayerItem)single);
								}
								NodeChain target = new NodeChain(document);
								section.ibu().Add(target);

								List<NavigableNode> shapes = converter.CreateFloatingShapes(options.ShapeGrouping);
								if (shapes.Count > 0)
								{
									foreach (NavigableNode shape in shapes)
									{
										target.Z().Add(shape);
									}
								}
								if (!string.IsNullOrEmpty(bookmarkName))
								{
									target.Z().Insert(0, new NamedReference(document, bookmarkName));
									target.Z().Insert(1, new IndexReference(document, bookmarkName));
								}

								break;
							}
						// Exact mode builds the body with different flags and never groups shapes;
						// every floating item is wrapped in a single layer.
						case DocxLayoutMode.Exact:
							{
								converter.floatingLayer.u(renderer.GetImageLayer());
								BO.Z(renderer.GetTextLayer(), converter.floatingLayer);
								BO.Z(renderer, false, 0.6);
								converter.floatingLayer.u(renderer.GetPathLayer());

								ShapeCollection body = BO.Z(renderer.GetHorizontalLines(), 0.0, 6.0, false, true, true, 0, converter.floatingLayer, 0.6);

								if (body.iqb() > 0)
								{
									((LayerItem)body).Z(edge = Math.Min(margins.U(), StyleMapper.Z(20.0, ((LayerItem)body).Z())));
									margins.U(edge);
									margins.b(Math.Min(margins.b(), StyleMapper.Z(20.0, pageSetup.C() - ((LayerItem)body).C())));
									((LayerItem)body).C(pageSetup.C() - margins.b());
									margins.D(Math.Min(margins.D(), StyleMapper.Z(20.0, pageSetup.igz() - ((LayerItem)body).u())));
									((LayerItem)body).u(pageSetup.igz() - margins.D());
									((LayerItem)body).y(0.0);
									margins.Z(0.0);
									BO.Z(body, 0, double.MinValue, converter.floatingLayer);
								}

								BO.Z(BO.Z(renderer.GetRotated90Lines(), 0.0, 6.0, false, false, true, 90, converter.floatingLayer, 0.6), 90, double.MinValue, converter.floatingLayer);
								BO.Z(BO.Z(renderer.GetRotated270Lines(), 0.0, 6.0, false, false, true, 270, converter.floatingLayer, 0.6), 270, double.MinValue, converter.floatingLayer);

								ObjectLayer single = new ObjectLayer();
								single.u(converter.floatingLayer);
								converter.floatingLayer = new ObjectLayer();
								converter.floatingLayer.Z((LayerItem)single);

								NodeChain target = new NodeChain(document);
								section.ibu().Add(target);
								List<NavigableNode> shapes = converter.CreateFloatingShapes(false);
								if (shapes.Count > 0)
								{
									foreach (NavigableNode shape in shapes)
									{
										target.Z().Add(shape);
									}
								}
								if (!string.IsNullOrEmpty(bookmarkName))
								{
									target.Z().Insert(0, new NamedReference(document, bookmarkName));
									target.Z().Insert(1, new IndexReference(document, bookmarkName));
								}
								break;
							}
					}
					// Progress is reported after each converted page, with a 1-based count of
					// converted pages against pageTotal.
					options.RaisePageProgress(++pageNumber, pageTotal);
				}
			}

			return document;
		}
	}

	/// <summary>
	/// Returns the cached descriptor for the font, or resolves one and caches it. With
	/// FontEmbedding enabled, font data present and the font check passing, a uniquely named
	/// embedded family is built and registered in the document. Otherwise, or if that build returns
	/// null, the font's own fallback descriptor is cached.
	/// </summary>
	private static FontDescriptor3 ResolveFont(PdfBasicFont font, DocxSaveOptions options, DocumentModel document, Dictionary<PdfBasicFont, FontDescriptor3> fontMap)
	{
		FontDescriptor3 descriptor;
		if (!fontMap.TryGetValue(font, out descriptor))
		{
			if (options.FontEmbedding && font.Z() != null && font.htd())
			{
				FontCidWidths cidFont = (object)font as FontCidWidths;
				// CID fonts start from their own unicode map, and other fonts start empty.
				ItemSource unicodeMap = cidFont != null ? cidFont.BuildUnicodeMap() : new ItemSource();
				// Without a (0,3) cmap, missing codes are filled from the first cmap found among
				// (3,10), (3,1) and (1,0). Glyph 0 entries and codes already mapped are skipped.
				if (font.Z().Z().Z(0, 3) == null)
				{
					ItemSource cmap = font.Z().Z().Z(3, 10) ?? font.Z().Z().Z(3, 1) ?? font.Z().Z().Z(1, 0);
					if (cmap != null)
					{
						foreach (int code in cmap.ipj())
						{
							int glyph = cmap[code];
							if (glyph != 0 && !unicodeMap.u(code))
							{
								unicodeMap[code] = glyph;
							}
						}
					}
				}
				PdfFontStyle? style;
				PdfFontWeight? weight;
				// The family name comes from the first non-blank of three names, with style and
				// weight split off.
				string familyName = FontFaceSelector.ExtractStyleAndWeight((!string.IsNullOrWhiteSpace(font.Z().Z().u())) ? font.Z().Z().u() : ((!string.IsNullOrWhiteSpace(font.Z().lqFgu())) ? font.Z().lqFgu() : font.Z().lqFgC()), out style, out weight);
				Random random = new Random();
				string name;
				do
				{
					// Six random uppercase letters, a fixed separator and the family are combined,
					// and a new name is drawn until it is not already in the document's font
					// collection.
					name = string.Join(string.Empty, Enumerable.Range(0, 6).Select(i => ((char)random.Next(65, 90)).ToString())) + StringLookup.Z(-1718199552) + familyName;
				}
				while (document.hqz().ins(name));

				descriptor = font.Z().Z().Z(name, unicodeMap, new int[]
				{
					3,
					65536,
					196609
				});

				if (descriptor != null)
				{
					document.hqz()[name] = new IW(name, new FontDescriptor3[]
					{
						descriptor
					});
					fontMap.Add(font, descriptor);
					return descriptor;
				}
			}
			descriptor = font.u().Z();
			fontMap.Add(font, descriptor);
		}
		return descriptor;
	}

	private sealed partial class TextRunBuilder
	{
		private readonly DocumentModel document;
		/// <summary>
		/// Characters of the run being built, all sharing format.
		/// </summary>
		private readonly StringBuilder text;
		/// <summary>
		/// Format of the pending text; null when no run is open.
		/// </summary>
		private ParagraphFormat format;
		private readonly bool keepSpacing;
		/// <summary>
		/// Characters counted since the last distribution, used as the divisor in
		/// DistributeJustifySpace.
		/// </summary>
		private int charCount;
		/// <summary>
		/// Index in bbx of the first element whose spacing takes a share; −1 when no window is
		/// open.
		/// </summary>
		private int firstRun;
		/// <summary>
		/// Extra spacing accumulated since the last distribution.
		/// </summary>
		private double extraSpacing;

		public TextRunBuilder(DocumentModel document, ObjectNodeCollection elements, bool keepSpacing)
		{
			this.document = document;
			bbx = elements;
			this.text = new StringBuilder();
			this.format = null;
			this.keepSpacing = keepSpacing;
			this.extraSpacing = 0.0;
			this.charCount = 0;
			this.firstRun = -1;
		}

		/// <summary>
		/// Control characters below space are not written as text. A tab becomes a tab break, a
		/// newline becomes a line break, and any other control character is dropped. With spacing
		/// preserved, characters accepted by ByteParser.D close the current distribution window
		/// first. The window records where it starts and adds each character's spacing. A format
		/// that differs by Equals flushes the run and stores a copy, so later changes by the caller
		/// do not alter the run.
		/// </summary>
		public void AppendChar(char value, ParagraphFormat format, double spacing)
		{
			if (value < ' ')
			{
				if (value == '\t')
				{
					this.AddBreak(Tc.Tab, format);
				}
				else if (value == '\n')
				{
					this.AddBreak(Tc.LineBreak, format);
				}
				return;
			}
			if (this.keepSpacing)
			{
				if (ByteParser.D(value))
				{
					this.FlushText();
					this.DistributeJustifySpace();
				}
				if (this.firstRun == -1)
				{
					this.firstRun = bbx.Count;
				}
				this.charCount++;
				this.extraSpacing += spacing;
			}
			if (this.format == null || !this.format.Equals(format))
			{
				this.FlushText();
				this.format = format.Z();
			}
			this.text.Append(value);
		}

		public void AppendSpaces(int count, ParagraphFormat format, double spacing)
		{
			while (count-- > 0)
			{
				this.AppendChar(' ', format, spacing);
			}
		}

		/// <summary>
		/// Flushes text and closes the distribution window before adding the break, which carries a
		/// copy of format.
		/// </summary>
		public void AddBreak(Tc kind, ParagraphFormat format)
		{
			this.FlushText();
			if (this.keepSpacing)
			{
				this.DistributeJustifySpace();
			}
			N8 element = new N8(this.document, kind);
			element.hhp().Z(format.Z());
			bbx.Add(element);
		}

		/// <summary>
		/// Flushes and distributes first, so spacing does not spill onto the added element.
		/// </summary>
		public void AddElement(NavigableNode element)
		{
			this.FlushText();
			if (this.keepSpacing)
			{
				this.DistributeJustifySpace();
			}
			bbx.Add(element);
		}

		/// <summary>
		/// Spreads the accumulated spacing by adding extraSpacing / charCount to every element from
		/// firstRun onward, carrying the rounding remainder. For example, 6 over 3 characters adds
		/// 2 to each run, not to each character. The count and the window reset even when nothing
		/// was accumulated.
		/// </summary>
		public void DistributeJustifySpace()
		{
			if (this.extraSpacing != 0.0)
			{
				double perChar = this.extraSpacing / this.charCount;
				double remainder = 0.0;

				for (int i = this.firstRun; i < bbx.Count; i++)
				{
					Ac run = bbx[i] as Ac;
					run.gpi().y(StyleMapper.Z(20.0, run.gpi().jiw() + perChar, ref remainder));
				}
				this.extraSpacing = 0.0;
			}
			this.charCount = 0;
			this.firstRun = -1;
		}

		/// <summary>
		/// Emits the pending text as a run with its format, then clears the format even when there
		/// was no text, so the next AppendChar always starts a new run.
		/// </summary>
		public void FlushText()
		{
			if (this.text.Length > 0)
			{
				Ac run = new Ac(this.document, this.text.ToString());
				run.gpi().Z(this.format);
				bbx.Add(run);
				this.text.Clear();
			}
			this.format = null;
		}
	}
}
