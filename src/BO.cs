using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SkiaSharp;

/// <summary>
/// Page analysis for the word-processing export: finds the page background, cleans the layers
/// the content renderer filled, finds ruled tables, and lays glyphs out as lines, bodies and
/// text boxes. All positions are page units; text of a rotated layer is measured in its own
/// frame, along and across the text direction.
/// </summary>
internal static class BO
{
	// ---- background and clean-up ------------------------------------------------------------

	/// <summary>
	/// A filled rectangle drawn first and covering the whole page is the page's background: it
	/// is taken out of the path layer and its colour returned. Otherwise the background is white.
	/// </summary>
	public static PdfColor Z(SkiaContentRenderer renderer, PdfSize pageSize, out double opacity)
	{
		opacity = 1.0;
		List<LayerItem> paths = renderer.GetPathLayer().ipy();
		PathShape first = paths.OrderBy(p => p.hzo()).FirstOrDefault() as PathShape;
		if (first != null && !first.IsClosed() && first.Points().Length >= 4
			&& first.Z() <= 0.5 && first.y() <= 0.5 && first.C() >= pageSize.Width - 0.5 && first.u() >= pageSize.Height - 0.5)
		{
			ContextHolder image = renderer.GetImageLayer().ipy().OfType<ContextHolder>().OrderBy(i => i.hzo()).FirstOrDefault();
			if (image == null || image.hzo() > first.hzo())
			{
				paths.Remove(first);
				opacity = first.Opacity();
				return first.Color();
			}
		}
		return PdfColors.White;
	}

	/// <summary>True when both colours give the same RGB value.</summary>
	public static bool Z(PdfColor first, PdfColor second)
	{
		return PathHelpers.ToSkiaColor(first, 1.0) == PathHelpers.ToSkiaColor(second, 1.0);
	}

	/// <summary>
	/// Glyphs drawn more than once at the same place, a common way to fake bold, are kept once
	/// and marked bold.
	/// </summary>
	public static void Z(SkiaContentRenderer renderer)
	{
		foreach (ShapeCollection lines in new[] { renderer.GetHorizontalLines(), renderer.GetRotated90Lines(), renderer.GetRotated270Lines() })
		{
			List<LayerItem> items = lines.ipy();
			Dictionary<string, TextObject> seen = new Dictionary<string, TextObject>();
			List<LayerItem> duplicates = new List<LayerItem>();
			foreach (TextObject text in items.OfType<TextObject>().OrderBy(t => t.hzo()))
			{
				string key = text.Z().jok() + "|" + Math.Round(text.D()) + "|" + Math.Round(((LayerItem)text).Z()) + "|" + Math.Round(text.u());
				TextObject original = null;
				// A copy less than 1 apart can round to the next whole number, so the keys around
				// this one are searched too.
				for (int i = 0; i < 9 && original == null; i++)
				{
					if (!seen.TryGetValue(text.Z().jok() + "|" + (Math.Round(text.D()) + i / 3 - 1) + "|" + (Math.Round(((LayerItem)text).Z()) + i % 3 - 1) + "|" + Math.Round(text.u()), out original)
						|| !(Math.Abs(((LayerItem)original).Z() - ((LayerItem)text).Z()) < 1.0 && Math.Abs(original.D() - text.D()) < 1.0))
					{
						original = null;
					}
				}
				if (original != null)
				{
					original.ify(true);
					duplicates.Add(text);
				}
				else
				{
					seen[key] = text;
				}
			}
			lines.u(duplicates);
		}
	}

	/// <summary>Pictures that a later opaque picture covers completely are dropped.</summary>
	public static void u(SkiaContentRenderer renderer)
	{
		List<ContextHolder> images = renderer.GetImageLayer().ipy().OfType<ContextHolder>().OrderBy(i => i.hzo()).ToList();
		List<LayerItem> hidden = new List<LayerItem>();
		for (int i = 0; i < images.Count; i++)
		{
			for (int j = i + 1; j < images.Count; j++)
			{
				ContextHolder cover = images[j];
				if (cover.hzp() == 0 && images[i].hzp() == 0 && !cover.GetOwner().HasAlpha()
					&& cover.Z() <= images[i].Z() && cover.C() >= images[i].C() && cover.y() <= images[i].y() && cover.u() >= images[i].u())
				{
					hidden.Add(images[i]);
					break;
				}
			}
		}
		renderer.GetImageLayer().u(hidden);
	}

	/// <summary>
	/// Paths with many points, curves flattened into short pieces, are drawn into pictures at
	/// twice the page resolution and moved to the image layer.
	/// </summary>
	public static void C(SkiaContentRenderer renderer)
	{
		List<LayerItem> complex = renderer.GetPathLayer().ipy().OfType<PathShape>().Where(p => p.Points().Length > 64 && p.M() > 0 && p.t() > 0).Cast<LayerItem>().ToList();
		foreach (PathShape path in complex)
		{
			const double scale = 2.0;
			double pad = path.IsClosed() ? path.Width() / 2.0 : 0.0;
			double left = path.Z() - pad, bottom = path.y() - pad;
			int width = Math.Max(1, (int)Math.Ceiling((path.M() + 2 * pad) * scale));
			int height = Math.Max(1, (int)Math.Ceiling((path.t() + 2 * pad) * scale));
			using (SKBitmap bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul))
			{
				using (SKCanvas canvas = new SKCanvas(bitmap))
				using (SKPaint paint = new SKPaint())
				using (SKPath outline = new SKPath())
				{
					canvas.Clear(SKColors.Transparent);
					paint.IsAntialias = true;
					paint.Color = PathHelpers.ToSkiaColor(path.Color(), path.Opacity());
					paint.Style = path.IsClosed() ? SKPaintStyle.Stroke : SKPaintStyle.Fill;
					paint.StrokeWidth = (float)(Math.Max(path.Width(), 0.1) * scale);
					for (int i = 0; i < path.Points().Length; i++)
					{
						float x = (float)((path.Points()[i].X - left) * scale);
						float y = (float)(height - (path.Points()[i].Y - bottom) * scale);
						if (i == 0)
						{
							outline.MoveTo(x, y);
						}
						else
						{
							outline.LineTo(x, y);
						}
					}
					if (!path.IsClosed())
					{
						outline.Close();
					}
					canvas.DrawPath(outline, paint);
				}
				ContextHolder holder = new ContextHolder(new BitmapSource(bitmap.Bytes, width, height, true, false, null));
				holder.SetLeft(left);
				holder.SetBottom(bottom);
				holder.SetRight(left + width / scale);
				holder.SetTop(bottom + height / scale);
				holder.SetId(path.hzo());
				holder.SetBinding(path.Owner());
				renderer.GetImageLayer().Add(holder);
			}
		}
		renderer.GetPathLayer().u(complex);
	}

	/// <summary>
	/// Drops paths and pictures that lie wholly outside the page, and with text set, also
	/// unrotated glyphs outside it.
	/// </summary>
	public static void Z(SkiaContentRenderer renderer, PdfSize pageSize, bool text)
	{
		Func<LayerItem, bool> outside = i => i.C() < 0.0 || i.Z() > pageSize.Width || i.u() < 0.0 || i.y() > pageSize.Height;
		renderer.GetPathLayer().u(renderer.GetPathLayer().ipy().Where(outside).ToList());
		renderer.GetImageLayer().u(renderer.GetImageLayer().ipy().Where(outside).ToList());
		if (text)
		{
			renderer.GetHorizontalLines().u(renderer.GetHorizontalLines().ipy().OfType<TextObject>().Where(t => outside(t)).Cast<LayerItem>().ToList());
		}
	}

	/// <summary>
	/// Thin horizontal lines drawn just below glyphs underline them, and lines through their
	/// middle strike them out. Unless keep is set, such lines leave the path layer.
	/// </summary>
	public static void Z(SkiaContentRenderer renderer, bool keep, double tolerance)
	{
		List<TextObject> texts = renderer.GetHorizontalLines().ipy().OfType<TextObject>().ToList();
		List<LayerItem> used = new List<LayerItem>();
		foreach (PathShape path in renderer.GetPathLayer().ipy().OfType<PathShape>())
		{
			bool thin = path.IsHorizontalLine() || (!path.IsClosed() && path.IsRectangle() && path.t() < 2.0 && path.M() > path.t() * 4);
			if (!thin)
			{
				continue;
			}
			double y = (path.u() + path.y()) / 2.0;
			bool matched = false;
			foreach (TextObject text in texts)
			{
				double centre = (((LayerItem)text).Z() + ((LayerItem)text).C()) / 2.0;
				if (centre < path.Z() || centre > path.C())
				{
					continue;
				}
				double size = text.u();
				double offset = y - text.D();
				if (offset <= 0.0 && offset >= -tolerance * size / 2.0)
				{
					text.ift(true);
					matched = true;
				}
				else if (offset >= 0.15 * size && offset <= tolerance * size / 1.5)
				{
					text.ifu(true);
					matched = true;
				}
			}
			if (matched)
			{
				used.Add(path);
			}
		}
		if (!keep)
		{
			renderer.GetPathLayer().u(used);
		}
	}

	// ---- text layout ----------------------------------------------------------------------

	/// <summary>
	/// Lays the glyphs of lines out as a body: glyphs on one baseline, within tolerance times the
	/// font size, make a line of one span; tables among the items are kept as they are. Items
	/// are ordered top to bottom and the body is bounded by them. With paragraphs set, gaps
	/// between glyphs wider than maxGap points open a new span.
	/// </summary>
	public static ShapeCollection Z(ShapeCollection lines, double minGap, double maxGap, bool columns, bool paragraphs, bool boxes, int rotation, ObjectLayer floating, double tolerance)
	{
		ShapeCollection body = new ShapeCollection(SO.Body);
		List<TextObject> texts = lines.ipy().OfType<TextObject>().OrderByDescending(t => t.D()).ThenBy(t => ((LayerItem)t).Z()).ToList();
		List<List<TextObject>> rows = new List<List<TextObject>>();
		foreach (TextObject text in texts)
		{
			List<TextObject> row = rows.LastOrDefault();
			if (row != null)
			{
				TextObject lead = row[0];
				if (Math.Abs(lead.D() - text.D()) <= tolerance * Math.Max(lead.u(), text.u()))
				{
					row.Add(text);
					continue;
				}
			}
			rows.Add(new List<TextObject> { text });
		}
		List<LayerItem> items = new List<LayerItem>();
		foreach (List<TextObject> row in rows)
		{
			items.Add(BuildLine(row, paragraphs ? Math.Max(minGap, maxGap) : double.MaxValue));
		}
		items.AddRange(lines.ipy().OfType<bV>());
		foreach (LayerItem item in items.OrderByDescending(i => i.u()))
		{
			body.Add(item);
		}
		body.b();
		body.hzp(rotation);
		return body;
	}

	/// <summary>One line from glyphs sharing a baseline, split into spans at gaps above maxGap.</summary>
	private static uV BuildLine(List<TextObject> row, double maxGap)
	{
		row.Sort((a, b) => ((LayerItem)a).Z().CompareTo(((LayerItem)b).Z()));
		// The baseline of the largest glyph is the line's baseline.
		double baseline = row.OrderByDescending(t => t.u()).First().D();
		uV line = new uV();
		pV span = null;
		LayerItem previous = null;
		foreach (TextObject text in row)
		{
			if (span == null || (previous != null && ((LayerItem)text).Z() - previous.C() > maxGap))
			{
				if (span != null)
				{
					span.b();
					span.y(((LayerItem)text).Z() - previous.C());
				}
				span = new pV();
				span.Z(baseline);
				line.Add(span);
			}
			span.Add(text);
			previous = text;
		}
		span.b();
		line.b();
		// The line reaches up to the highest ascent rather than the full glyph cell, so lines
		// set close together do not overlap.
		((LayerItem)line).u(row.Max(t => t.GetAscentLine() > t.D() ? Math.Min(t.GetAscentLine(), ((LayerItem)t).u()) : ((LayerItem)t).u()));
		line.Z(((LayerItem)line).Z());
		line.u(((LayerItem)line).Z());
		// Lines keep their own height as exact spacing.
		line.y(-((LayerItem)line).t());
		line.jos(PdfTextAlignment.Left);
		((ShapeCollection)line).Z(baseline);
		return line;
	}

	/// <summary>
	/// Moves the body's items into text boxes on the floating layer. Items whose vertical gap is
	/// at most merge share a box; double.MinValue gives each item its own. Boxes are measured in
	/// the frame of the rotation and placed on the page.
	/// </summary>
	public static void Z(ShapeCollection body, int rotation, double merge, ObjectLayer floating)
	{
		List<LayerItem> items = body.ipy().ToList();
		kV box = null;
		LayerItem previous = null;
		foreach (LayerItem item in items)
		{
			if (box == null || previous == null || previous.y() - item.u() > merge)
			{
				if (box != null)
				{
					PlaceBox(box, rotation, floating);
				}
				box = new kV();
			}
			box.Add(item);
			previous = item;
		}
		if (box != null)
		{
			PlaceBox(box, rotation, floating);
		}
		body.u(items);
	}

	private static void PlaceBox(kV box, int rotation, ObjectLayer floating)
	{
		box.b();
		LayerItem frame = box;
		double left = frame.Z(), right = frame.C(), top = frame.u(), bottom = frame.y();
		box.Z(new PdfQuad(left, bottom, right, top));
		switch (rotation)
		{
			case 90:
				frame.Z(-top);
				frame.C(-bottom);
				frame.y(left);
				frame.u(right);
				break;
			case 270:
				frame.Z(bottom);
				frame.C(top);
				frame.y(-right);
				frame.u(-left);
				break;
		}
		box.hzp(rotation);
		floating.Add(box);
	}

	/// <summary>
	/// Turns the text blocks of other rotations into text boxes on the floating layer; the text
	/// layer is emptied.
	/// </summary>
	public static void Z(ObjectLayer textLayer, ObjectLayer floating)
	{
		foreach (TextBlock block in textLayer.ipy().OfType<TextBlock>())
		{
			if (block.iqb() == 0)
			{
				continue;
			}
			ShapeCollection glyphs = new ShapeCollection(SO.Line);
			foreach (LayerItem item in block.ipy())
			{
				glyphs.Add(item);
			}
			ShapeCollection body = Z(glyphs, 0.0, 6.0, false, false, true, 0, floating, 0.6);
			kV box = new kV();
			foreach (LayerItem line in body.ipy())
			{
				box.Add(line);
			}
			box.b();
			LayerItem frame = box;
			box.Z(new PdfQuad(frame.Z(), frame.y(), frame.C(), frame.u()));
			frame.Z(block.GetLeft());
			frame.C(block.GetRight());
			frame.u(block.GetTop());
			frame.y(block.GetBottom());
			frame.Z(block.hzo());
			box.hzp(block.GetRotation());
			floating.Add(box);
		}
		textLayer.iqf();
	}

	// ---- tables ---------------------------------------------------------------------------

	/// <summary>
	/// Finds ruled tables: groups of touching horizontal and vertical lines with at least three
	/// of each form a grid, whose cells take the glyphs inside them. The rules leave the path
	/// layer and the glyphs leave the horizontal lines.
	/// </summary>
	public static List<bV> Z(SkiaContentRenderer renderer, ObjectLayer floating, double tolerance)
	{
		List<bV> tables = new List<bV>();
		List<PathShape> rules = renderer.GetPathLayer().ipy().OfType<PathShape>().Where(p => p.IsHorizontalLine() || p.IsVerticalLine()).ToList();
		int[] group = Enumerable.Range(0, rules.Count).ToArray();
		Func<int, int> find = null;
		find = i => group[i] == i ? i : (group[i] = find(group[i]));
		for (int i = 0; i < rules.Count; i++)
		{
			for (int j = i + 1; j < rules.Count; j++)
			{
				if (rules[i].Touches(rules[j], 1.0))
				{
					group[find(j)] = find(i);
				}
			}
		}
		foreach (IGrouping<int, PathShape> component in rules.Select((r, i) => new { r, i }).GroupBy(x => find(x.i), x => x.r))
		{
			List<PathShape> horizontal = component.Where(r => r.IsHorizontalLine()).ToList();
			List<PathShape> vertical = component.Where(r => r.IsVerticalLine()).ToList();
			if (horizontal.Count < 3 || vertical.Count < 3)
			{
				continue;
			}
			List<double> xs = Distinct(vertical.Select(v => v.Z()), 1.0);
			List<double> ys = Distinct(horizontal.Select(h => h.u()), 1.0);
			ys.Reverse();
			if (xs.Count < 3 || ys.Count < 3)
			{
				continue;
			}
			bV table = new bV();
			((LayerItem)table).Z(xs[0]);
			((LayerItem)table).C(xs[xs.Count - 1]);
			((LayerItem)table).u(ys[0]);
			((LayerItem)table).y(ys[ys.Count - 1]);
			table.Z(component.Min(r => r.hzo()));
			List<LayerItem> taken = new List<LayerItem>();
			for (int row = 0; row < ys.Count - 1; row++)
			{
				mV tableRow = new mV();
				tableRow.iza(ys[row] - ys[row + 1]);
				for (int column = 0; column < xs.Count - 1; column++)
				{
					double l = xs[column], r = xs[column + 1], t = ys[row], b = ys[row + 1];
					eV cell = new eV();
					((LayerItem)cell).Z(l);
					((LayerItem)cell).C(r);
					((LayerItem)cell).u(t);
					((LayerItem)cell).y(b);
					cell.ioq(row);
					cell.Z(Rule(vertical, l, (t + b) / 2.0, false));
					cell.C(Rule(vertical, r, (t + b) / 2.0, false));
					cell.u(Rule(horizontal, t, (l + r) / 2.0, true));
					cell.y(Rule(horizontal, b, (l + r) / 2.0, true));
					ShapeCollection inside = new ShapeCollection(SO.Cell);
					foreach (TextObject text in renderer.GetHorizontalLines().ipy().OfType<TextObject>())
					{
						double cx = (((LayerItem)text).Z() + ((LayerItem)text).C()) / 2.0;
						if (cx > l && cx < r && text.D() < t && text.D() > b)
						{
							inside.Add(text);
							taken.Add(text);
						}
					}
					ShapeCollection content = Z(inside, 0.0, 6.0, false, true, false, 0, floating, tolerance);
					((LayerItem)content).Z(l);
					((LayerItem)content).C(r);
					((LayerItem)content).u(t);
					((LayerItem)content).y(b);
					content.ipw(SO.Cell);
					cell.iot(content);
					tableRow.iyz().Add(new mV.Slot(cell, PdfColor.cow, 1.0));
				}
				table.Z().Add(tableRow);
			}
			renderer.GetHorizontalLines().u(taken);
			renderer.GetPathLayer().u(component.Cast<LayerItem>().ToList());
			tables.Add(table);
		}
		return tables;
	}

	/// <summary>
	/// Takes out of the list, and returns, the tables that overlap another table: they cannot
	/// flow with the text.
	/// </summary>
	public static List<bV> Z(List<bV> tables)
	{
		List<bV> overlapping = tables.Where(t => tables.Any(o => o != t && t.Z(o.hzn(), 0.0))).ToList();
		tables.RemoveAll(overlapping.Contains);
		return overlapping;
	}

	/// <summary>
	/// Takes out of the list, and returns, the tables that overlap an item of the floating layer:
	/// they are placed as frames instead of flowing.
	/// </summary>
	public static List<bV> Z(List<bV> tables, ObjectLayer floating)
	{
		List<bV> overlapping = tables.Where(t => floating.ipy().Any(o => o.Z(t.hzn(), -1.0))).ToList();
		tables.RemoveAll(overlapping.Contains);
		return overlapping;
	}

	private static List<double> Distinct(IEnumerable<double> values, double tolerance)
	{
		List<double> result = new List<double>();
		foreach (double value in values.OrderBy(v => v))
		{
			if (result.Count == 0 || value - result[result.Count - 1] > tolerance)
			{
				result.Add(value);
			}
		}
		return result;
	}

	/// <summary>The border drawn by a rule at position that covers along, or null.</summary>
	private static tV Rule(List<PathShape> rules, double position, double along, bool horizontal)
	{
		foreach (PathShape rule in rules)
		{
			double at = horizontal ? rule.u() : rule.Z();
			double from = horizontal ? rule.Z() : rule.y();
			double to = horizontal ? rule.C() : rule.u();
			if (Math.Abs(at - position) <= 1.0 && along >= from && along <= to)
			{
				return new tV(rule.Color(), rule.Opacity(), rule.Width(), !rule.DashPattern().IsEmpty());
			}
		}
		return null;
	}
}
