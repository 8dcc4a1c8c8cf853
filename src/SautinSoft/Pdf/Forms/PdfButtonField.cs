/*
 * Models a PDF button field and builds its visual appearances. HighlightMode maps the H entry of
 * the field dictionary to PdfHighlightMode and calls BeginInit on the appearance helper for most
 * changes. OnPrepare draws the Normal, Down and Rollover appearances through DrawIcon. DrawIcon
 * fills and borders a form the size of the field's Bounds, places the label and icon by the
 * PdfButtonAppearance options, and replaces the appearances stored for that trigger.
 * GetParentDictionary builds a fresh indirect widget dictionary with the pushbutton flag, which
 * CloneFor uses to copy the field into another document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Forms
{
	/// <summary>
	///     Represents the text button form field.
	/// </summary>
	/// <remarks>
	///     <para>
	///         The class represents a field used to trigger an action when mouse cursor 
	///         interacts with the form field area. Depending on the meaning of the action, 
	///         the field can be a checkbox (toggled on and off), a radio button (among 
	///         several radio buttons in the same group, one and only one can be selected 
	///         at a time), or simply a pushbutton that can open a URI, show a new page, 
	///         play or pause a video, etc.
	///     </para>
	/// </remarks>
	public sealed class PdfButtonField: PdfField
	{
		/// <summary>
		/// Each instance gets its own PdfButtonAppearance bound to this field; the Appearance
		/// property casts appearance2 back to that type.
		/// </summary>
		private PdfButtonField (PdfDictionary Dictionary): base (Dictionary)
		{
			appearance2 = new PdfButtonAppearance(this);
		}

		/// <summary>
		///     Gets the control over options.
		/// </summary>
		/// <value>
		///     The <see cref="PdfButtonAppearance"/> object.
		/// </value>
		public PdfButtonAppearance Appearance {
			get { return (PdfButtonAppearance) appearance2; }
		}

		/// <summary>
		///     Gets the type of field.
		/// </summary>
		/// <value>
		///     <see cref="PdfFieldType.Button"/> constant.
		/// </value>
		public override PdfFieldType FieldType {
			get { return PdfFieldType.Button; }
		}

		/// <summary>
		///     Gets or sets the appearance of button when the mouse button is pressed.
		/// </summary>
		/// <value>
		///     <para>
		///         The <see cref="PdfHighlightMode"/> enumeration value.
		///     </para>
		/// </value>
		/// <exception cref="ArgumentException">
		///     You cannot set to <see cref="PdfHighlightMode.Unknown"/> value.
		/// </exception>
		public PdfHighlightMode HighlightMode {
			get {
				PdfName Value = (PdfName) DictionaryChain.GetEntryResolved (PdfObjectExtensions.GetDictionary (this), PdfName.H, true, new PdfBasicObjectType[] { PdfBasicObjectType.Name });
				// A missing H entry reads as Invert, as does /I; any name other than I, N, O or P
				// reads as Unknown.
				if (Value == null || PdfName.I.Equals (Value)) {
					return PdfHighlightMode.Invert;
				} else if (PdfName.N.Equals (Value)) {
					return PdfHighlightMode.None;
				} else if (PdfName.O.Equals (Value)) {
					return PdfHighlightMode.Outline;
				} else if (PdfName.P.Equals (Value)) {
					return PdfHighlightMode.Push;
				} else {
					return PdfHighlightMode.Unknown;
				}
			}
			set {
				if (value == PdfHighlightMode.Unknown) {
					throw new ArgumentException ("Cannot set unknown value.", "value");
				}
				
				// Setting the current value returns early, so nothing is written and BeginInit is
				// not called.
				if (value == HighlightMode) {
					return;
				}
				
				// Invert is stored by removing H, since an absent entry already reads as Invert;
				// the Invert, None and Outline branches call BeginInit, while the Push branch only
				// writes the entry.
				if (value == PdfHighlightMode.Invert) {
					PdfObjectExtensions.GetDictionary (this).Remove (PdfName.H);
					appearance2.BeginInit ();
				} else if (value == PdfHighlightMode.None) {
					PdfObjectExtensions.GetDictionary (this) [PdfName.H] = PdfName.N;
					appearance2.BeginInit ();
				} else if (value == PdfHighlightMode.Outline) {
					PdfObjectExtensions.GetDictionary (this) [PdfName.H] = PdfName.O;
					appearance2.BeginInit ();
				} else {
					PdfObjectExtensions.GetDictionary (this) [PdfName.H] = PdfName.P;
				}
			}
		}

		internal override PdfAnnotation CloneFor (PdfDocument Target)
		{
			// EndInit runs on this field's appearance helper before copying; the copy gets a new
			// dictionary attached to Target and then takes this field's content through CopyFrom.
			appearance2.EndInit ();
			PdfButtonField Result = GetParentDictionary ();
			PdfObjectExtensions.GetDictionary (Result).Indirect.SetDocument (Target);
			Result.CopyFrom (this);
			return Result;
		}

		private void DrawIcon (PdfAppearanceTrigger Trigger)
		{
			string Label = Appearance.GetLabel (Trigger);
			PdfForm Icon = Appearance.GetIcon (Trigger);
			// An icon with zero width or height is treated as no icon at all.
			if (Icon != null && (Icon.Size.Width == 0 || Icon.Size.Height == 0)) {
				Icon = null;
			}
			
			// Down and Rollover with no label and no icon return without touching their stored
			// appearances; Normal is always redrawn, even as just background and border.
			if (Trigger != PdfAppearanceTrigger.Normal && string.IsNullOrEmpty (Label) && Icon == null) {
				return;
			}

			// The form takes the width and height of the field's Bounds, so its bounding box, and
			// the quad b, start at the origin.
			PdfForm TriggerAppearance = new PdfForm (((PdfBasicContainer) GetCollection()).GetDocument (), new PdfSize (Bounds.Width, Bounds.Height));
			PdfContent TriggerContent = TriggerAppearance.Content;
			TriggerContent.BeginEdit ();
			
			PdfQuad b = PdfQuad.FromRectangle (TriggerAppearance.BoundingBox);
			PdfExtensions.FillRectangle (TriggerContent, b, Appearance.BackgroundColor);
			PdfExtensions.DrawRectangleBorder (TriggerContent, b, Appearance.BorderStyle, Appearance.BorderDashPattern, Appearance.BorderColor, Appearance.BorderWidth, false, Appearance.BackgroundColor);
			
			PdfQuad IconLocation;
			// IconFitToBounds uses the whole box; otherwise InsetQuad shrinks it, and the Corner
			// value it returns is not used here.
			if (Appearance.IconFitToBounds) {
				IconLocation = PdfQuad.FromEdges (b.Left, b.Bottom, b.Width, b.Height);
			} else {
				double Corner;
				IconLocation = Appearance.InsetQuad (b, out Corner);
			}
			
			// An area with no width or height leaves only the background and border drawn.
			if (IconLocation.Width > 0 && IconLocation.Height > 0) {
				// When both label and icon exist and the placement is not IconOnly or
				// TextOverIcon, the switch below lets the label take a strip of the area first.
				if (!string.IsNullOrEmpty (Label) && Icon != null && Appearance.LabelPlacement != PdfTextPlacement.IconOnly && Appearance.LabelPlacement != PdfTextPlacement.TextOverIcon) {
					// icon and label: the label takes its place, the icon gets the rest
					PdfContentGroup IconBox = TriggerContent.Elements.AddGroup (null);
					PdfPathContent Path = IconBox.Elements.AddPath (null);
					Path.Format.Clip.IsApplied = true;

					using (PdfFormattedText Text = new PdfFormattedText()) {

						Text.Font = Appearance.GetFontToFit ();
						Text.Color = Appearance.FontColor;
						Text.Append(Label);
						
						switch (Appearance.LabelPlacement) {
							case PdfTextPlacement.TextLeftOfIcon:
								double VerticalPosition = IconLocation.Bottom + (IconLocation.Height - Text.Height) / 2;
								// The clip rectangle holds the label to the area; afterwards the
								// area loses the text width from the left, e.g. left 10, width 80,
								// text width 30 gives left 40, width 50, and the width never goes
								// below zero.
								Path.AddRectangle (IconLocation.Left, Math.Max (IconLocation.Bottom, VerticalPosition), Math.Min (IconLocation.Width, Text.Width), Math.Min (IconLocation.Height, Text.Height));
								IconBox.DrawText (Text, new PdfPoint (IconLocation.Left, VerticalPosition));
								
								// new bounds
								IconLocation = PdfQuad.FromEdges (IconLocation.Left + Text.Width, IconLocation.Bottom, Math.Max (0, IconLocation.Width - Text.Width), IconLocation.Height);
								break;
								
							case PdfTextPlacement.TextRightOfIcon:
								// The label is right-aligned but never starts left of the area;
								// the icon keeps the left part.
								double HorisontalPositionOfLabel = Math.Max (IconLocation.Left, IconLocation.Right - Text.Width);
								VerticalPosition = IconLocation.Bottom + (IconLocation.Height - Text.Height) / 2;
								Path.AddRectangle (HorisontalPositionOfLabel, Math.Max (IconLocation.Bottom, VerticalPosition), Math.Min (IconLocation.Width, Text.Width), Math.Min (IconLocation.Height, Text.Height));
								IconBox.DrawText (Text, new PdfPoint (HorisontalPositionOfLabel, VerticalPosition));
								
								// new bounds
								IconLocation = PdfQuad.FromEdges (IconLocation.Left, IconLocation.Bottom, Math.Max (0, IconLocation.Width - Text.Width), IconLocation.Height);
								break;
							
							case PdfTextPlacement.TextBelowIcon:
								// The label is centered horizontally at the bottom; the icon area
								// then starts above the text, capped at the top, and loses the
								// text height, never going below zero.
								double HorisontalPosition = IconLocation.Left + (IconLocation.Width - Text.Width) / 2;
								Path.AddRectangle (Math.Max (IconLocation.Left, HorisontalPosition), IconLocation.Bottom, Math.Min (IconLocation.Width, Text.Width), Math.Min (IconLocation.Height, Text.Height));
								IconBox.DrawText (Text, new PdfPoint (HorisontalPosition, IconLocation.Bottom));
								
								// new bounds
								IconLocation = PdfQuad.FromEdges (IconLocation.Left, Math.Min (IconLocation.Top, IconLocation.Bottom + Text.Height), IconLocation.Width, Math.Max (0, IconLocation.Height - Text.Height));
								break;
								
							case PdfTextPlacement.TextAboveIcon:
								HorisontalPosition = IconLocation.Left + (IconLocation.Width - Text.Width) / 2;
								// The label sits at the top but not below the bottom; the icon
								// area keeps its bottom and loses the text height.
								double VerticalPositionOfLabel = Math.Max (IconLocation.Bottom, IconLocation.Top - Text.Height);
								Path.AddRectangle (Math.Max (IconLocation.Left, HorisontalPosition), VerticalPositionOfLabel, Math.Min (IconLocation.Width, Text.Width), Math.Min (IconLocation.Height, Text.Height));
								IconBox.DrawText (Text, new PdfPoint (HorisontalPosition, VerticalPositionOfLabel));
								
								// new bounds
								IconLocation = PdfQuad.FromEdges (IconLocation.Left, IconLocation.Bottom, IconLocation.Width, Math.Max (0, IconLocation.Height - Text.Height));
								break;
						}
					}
				}
				// The icon is drawn for any placement except TextOnly, into whatever area the
				// label left.
				if (Icon != null && Appearance.LabelPlacement != PdfTextPlacement.TextOnly) {
					// icon position is determined by alignment options,
					// icon size is determined by scale options
					
					double XScale, YScale;
					
					double XPosition, YPosition;
					
					// There is no scaling for Never, for ContentTooBig when the icon fits in both
					// directions, or for ContentTooSmall unless the icon is smaller in at least
					// one direction; every other case scales.
					if (Appearance.IconScaleCondition == PdfScaleCondition.Never || 
					    (
					     (Appearance.IconScaleCondition == PdfScaleCondition.ContentTooBig && Icon.Size.Width <= IconLocation.Width && Icon.Size.Height <= IconLocation.Height) ||
					     (Appearance.IconScaleCondition == PdfScaleCondition.ContentTooSmall && !(Icon.Size.Width < IconLocation.Width || Icon.Size.Height < IconLocation.Height))
					     )
					   ) {
						// apply position
						XScale = YScale = 1;
						// IconAlignment weighs the free space, e.g. area width 100, icon width 40
						// and X 0.5 give an offset of 30; an icon larger than the area gets offset
						// 0 and is clipped.
						XPosition = IconLocation.Left + Math.Max(0, (IconLocation.Width - Icon.Size.Width) * Appearance.IconAlignment.X);
						YPosition = IconLocation.Bottom + Math.Max(0, (IconLocation.Height - Icon.Size.Height) * Appearance.IconAlignment.Y);
					} else {
						if (Appearance.IconScaleProportional) {
							// The proportional scale is the smaller ratio: an icon of 40x20 in a
							// 100x30 area gives min(2.5, 1.5) = 1.5, so it is drawn 60x30 with an
							// X offset of (100 - 60) times the X alignment.
							XScale = YScale = Math.Min (IconLocation.Width / Icon.Size.Width, IconLocation.Height / Icon.Size.Height);
							XPosition = IconLocation.Left + Math.Max(0, (IconLocation.Width - Icon.Size.Width * XScale) * Appearance.IconAlignment.X);
							YPosition = IconLocation.Bottom + Math.Max(0, (IconLocation.Height - Icon.Size.Height * YScale) * Appearance.IconAlignment.Y);
						} else {
							XPosition = IconLocation.Left;
							YPosition = IconLocation.Bottom;
							// Non-proportional scaling stretches the icon to fill the area
							// exactly, from its lower-left corner.
							XScale = IconLocation.Width / Icon.Size.Width;
							YScale = IconLocation.Height / Icon.Size.Height;
						}
					}
					
					// draw icon over TriggerContent
					PdfContentGroup IconBox = TriggerContent.Elements.AddGroup (null);
					PdfPathContent IconClip = IconBox.Elements.AddPath (null);
					IconClip.Format.Clip.IsApplied = true;
					
					// Clipping keeps an offset or oversized icon inside its area.
					IconClip.AddRectangle (IconLocation.Left, IconLocation.Bottom, IconLocation.Width, IconLocation.Height);
					
					// adjust icon
					PdfFormContent IconReference = IconBox.Elements.AddForm (Icon, null);
					
					// The matrix puts the scale on the diagonal and translates the icon form to
					// the computed position.
					IconReference.Transform = new PdfMatrix (XScale, 0, 0, YScale, XPosition, YPosition);
				} else if (!string.IsNullOrEmpty (Label) && Appearance.LabelPlacement != PdfTextPlacement.IconOnly) {
					// only label
					using (PdfFormattedText Text = new PdfFormattedText()) {
						// This is reached when there is no icon or the placement is TextOnly; the
						// label is centered in the whole area and clipped to it.
						PdfContentGroup IconBox = TriggerContent.Elements.AddGroup (null);
						PdfPathContent Path = IconBox.Elements.AddPath (null);
						Path.Format.Clip.IsApplied = true;
						
						Text.Font = Appearance.GetFontToFit ();
						Text.Color = Appearance.FontColor;
						Text.Append(Label);
						
						// center, draw..
						double HorisontalPosition = IconLocation.Left + (IconLocation.Width - Text.Width) / 2;
						double VerticalPosition = IconLocation.Bottom + (IconLocation.Height - Text.Height) / 2;
						Path.AddRectangle (Math.Max (IconLocation.Left, HorisontalPosition), Math.Max (IconLocation.Bottom, VerticalPosition), Math.Min (IconLocation.Width, Text.Width), Math.Min (IconLocation.Height, Text.Height));
						IconBox.DrawText (Text, new PdfPoint (HorisontalPosition, VerticalPosition));
					}
				}
			}
			// This closes the edit begun above before the form is stored as an appearance.
			TriggerContent.EndEdit (false);

			// remove previous appearances...
			Appearance.Set (Trigger, (ICollection<KeyValuePair<PdfAppearanceState, PdfForm>>) null);
			// Passing null first clears every stored state for this trigger, so the new form under
			// the default state is the only one left.
			Appearance.Set (Trigger, default (PdfAppearanceState), TriggerAppearance);
		}

		internal override void OnPrepare()
		{
			// this we draw normal, down & roll
			DrawIcon (PdfAppearanceTrigger.Normal);
			// Normal is drawn first; the Down and Rollover calls return early when they would show
			// nothing.
			DrawIcon (PdfAppearanceTrigger.Down);
			DrawIcon (PdfAppearanceTrigger.Rollover);
		}

		internal static PdfButtonField FromDictionary (PdfDictionary Dictionary)
		{
			// GetOrCreate supplies the field object for this dictionary, using the private
			// constructor as its factory.
			return PdfObjectExtensions.GetOrCreate (Dictionary, () => new PdfButtonField (Dictionary));
		}

		internal static PdfButtonField GetParentDictionary ()
		{
			// The dictionary is made indirect and typed as a Btn widget; Ff 65536 is bit 17, NM
			// gets a new GUID string, and MK starts as an empty dictionary.
			PdfDictionary Dictionary = PdfDictionary.Create ();
			((PdfBasicContainer) Dictionary).MakeIndirect(true);
			Dictionary [PdfName.Subtype] = PdfName.Widget;
			Dictionary [PdfName.FT] = PdfName.Btn;
			// pushbutton flag
			Dictionary [PdfName.Ff] = PdfInteger.Create(65536);
			Dictionary [PdfName.NM] = PdfString.Create (Guid.NewGuid ().ToString ());
			Dictionary [PdfName.MK] = PdfDictionary.Create ();
			return FromDictionary (Dictionary);
		}
	}
}
