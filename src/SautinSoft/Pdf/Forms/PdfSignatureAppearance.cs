namespace SautinSoft.Pdf.Forms
{
	using SautinSoft.Pdf;
	using SautinSoft.Pdf.Annotations;
	using SautinSoft.Pdf.Content;
	using SautinSoft.Pdf.Content.Text;
	using SautinSoft.Pdf.Objects;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	/// <summary>
	/// Represents an appearance dictionary for the signature fields.
	/// </summary>
	public sealed partial class PdfSignatureAppearance : PdfFieldAppearance
	{
		#region Fields

		private string _componentVersionLabel;
		private DateTimeOffset? _date;
		private string _dateFormat;
		private IFormatProvider _dateFormatProvider;
		private string _dateLabel;
		private string _DN;
		private string _dnLabel;
		private PdfFontStretch _fontStretch;
		private PdfFontStyle _fontStyle;
		private PdfFontWeight _fontWeight;
		private PdfPoint _iconAlignment;
		private PdfScaleCondition _iconScaleCondition;
		private bool _iconScaleProportional;
		private bool _includeComponentVersion;
		private bool _includeLabels;
		private double _lineHeight;
		private string _location;
		private string _locationLabel;
		private string _name;
		private string _nameLabel;
		private PdfPoint _position;
		private double _maxTextWidth;
		private string _reason;
		private string _reasonLabel;
		private bool _autoShrinkEnabled;
		private PdfMatrix _invalidLayerTransform;
		private PdfMatrix _validLayerTransform;
		private double _textExtent;
		private PdfPoint _textBoundsAlignment;
		private PdfTextPlacement _textPlacement;
		private PdfMatrix _validityTextLayerTransform;
		private PdfForm _backgroundLayer;
		private PdfForm _signatureLayer;
		private PdfForm _validLayer;
		private PdfForm _invalidLayer;
		private PdfForm _validityTextLayer;
		private PdfExternalObject _icon;

		#endregion

		#region Constructor

		/// <summary>
		/// It is a constructor for the PdfSignatureAppearance class
		/// </summary>
		internal PdfSignatureAppearance(PdfAnnotation annotation)
			: base(annotation)
		{
			var scope = Annotation();

			// Initialize the font.
			if (scope.u.cld != null)
				font = new PdfFont(new PdfFontFace(PdfBasicFont.FromDictionary((PdfDictionary)ObjectEnumerations.GetResolvedItem(scope.u.cld, 0, PdfBasicObjectType.Dictionary)).__n0293587f32c51217deca375d()), ((PdfNumber)ObjectEnumerations.GetResolvedItem(scope.u.cld, 1, PdfBasicObjectType.Number)).Value);
			else
				font = new PdfFont(PdfFontFace.M, 10);
			// Remember the style, weight and stretch of the font.
			_fontStyle = font.Face.Style;
			// These are kept apart from the face so that FontFamily, FontStyle, FontWeight and
			// FontStretch can look up a matching face in a family.
			_fontWeight = font.Face.Weight;
			_fontStretch = font.Face.Stretch;

			// Additional properties.
			cwv = scope.y ?? PdfColors.Black;
			_textPlacement = PdfTextPlacement.TextOnly;
			_textExtent = .5;
			// (0, 1) puts the text in the top-left corner, because PDF y grows upward.
			_textBoundsAlignment = new PdfPoint(0, 1);
			_iconScaleCondition = PdfScaleCondition.Always;
			_iconScaleProportional = true;
			_iconAlignment = new PdfPoint(.5, .5);
			_validLayerTransform = PdfMatrix.Identity;
			_invalidLayerTransform = PdfMatrix.Identity;
			_validityTextLayerTransform = PdfMatrix.Identity;
			_dnLabel = "DN: ";
			_dateLabel = "Date: ";
			_locationLabel = "Location: ";
			_nameLabel = "Name: ";
			_reasonLabel = "Reason: ";

			// Only the assembly name goes into the label. The version number is appended when the
			// text is rendered.
			var version = typeof(PdfDocument).Assembly.GetName();
			_componentVersionLabel = version.Name + " v";
			_includeLabels = true;
			_lineHeight = 11.56;
			_maxTextWidth = 0;
			_position = new PdfPoint(1.66, 0);
		}

		#endregion

		#region Static members

		private static readonly PdfName
			AppearanceName = PdfName.Create("AP"),
			NormalName = PdfName.Create("N"),
			ValidName = PdfName.Create("Valid"),
			SignatureName = PdfName.Create(StringLookup.Z(-1718223211)),
			InvalidName = PdfName.Create("Invalid"),
			ValidityName = PdfName.Create("TextualValidity");

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the background color of the signature appearance.
		/// </summary>
		public PdfColor? BackgroundColor
		{
			get { return GetBackgroundColor(); }
			set { SetBackgroundColor(value); }
		}

		/// <summary>
		/// Gets or sets the background layer of the signature appearance.
		/// </summary>
		public PdfForm BackgroundLayer
		{
			get
			{
				// A layer set through the setter wins. Otherwise it is looked up in the current
				// appearance.
				if (_backgroundLayer != null)
					return _backgroundLayer;

				var form = FindLayer(Get(), AppearanceName);
				if (form == null)
					return null;
				return FindLayer(form, NormalName);
			}
			set
			{
				// Validation the value if it is necessary.
				if (value != null)
				{
					// The rectangle should start at (0,0)
					var rect = value.BoundingBox;
					// The layer is drawn without a transform into a box whose origin is (0,0), so
					// its bounding box must start there as well.
					if (rect.Left != 0 || rect.Bottom != 0)
						throw new ArgumentException("The bounding box's rectangle should start at (0,0).", "value");
				}

				// Set the value.
				BeginInit();
				_backgroundLayer = value;
			}
		}

		/// <summary>
		/// Gets or sets the border color of the signature appearance.
		/// </summary>
		public PdfColor? BorderColor
		{
			get { return GetColor(); }
			set { SetColor(value); }
		}

		/// <summary>
		/// Gets or sets the border dash pattern of the signature appearance.
		/// </summary>
		public PdfLineDashPattern BorderDashPattern
		{
			get { return GetDashPattern(); }
			set { SetDashPattern(value); }
		}

		/// <summary>
		/// Gets or sets the border style of the signature appearance.
		/// </summary>
		public PdfBorderStyle BorderStyle
		{
			get { return GetBorderStyle(); }
			set { SetBorderStyle(value); }
		}

		/// <summary>
		/// Gets or sets the border width of the signature appearance.
		/// </summary>
		public double BorderWidth
		{
			get { return GetBorderWidth(); }
			set { SetBorderWidth(value); }
		}

		/// <summary>
		/// Gets or sets the label shown before the version of the library.
		/// </summary>
		public string ComponentVersionLabel
		{
			get { return _componentVersionLabel; }
			set
			{
				BeginInit();
				_componentVersionLabel = value;
			}
		}

		/// <summary>
		/// Gets or sets the time of the signing.
		/// </summary>
		public DateTimeOffset? Date
		{
			// An explicitly set value wins. Otherwise the value comes from the field's signature
			// value, and if that is missing the result is null. Location, Name and Reason follow
			// the same rule.
			get { return _date ?? ((PdfSignatureField)((PdfAppearance)this).Annotation()).Value?.Date; }
			set
			{
				BeginInit();
				_date = value;
			}
		}

		/// <summary>
		/// Gets or sets the format of the signing date.
		/// </summary>
		public string DateFormat
		{
			get { return _dateFormat; }
			set
			{
				BeginInit();
				_dateFormat = value;
			}
		}

		/// <summary>
		/// Gets or sets the provider of the signing date.
		/// </summary>
		public IFormatProvider DateFormatProvider
		{
			get { return _dateFormatProvider; }
			set
			{
				BeginInit();
				_dateFormatProvider = value;
			}
		}

		/// <summary>
		/// Gets or sets the text label for the signing date.
		/// </summary>
		public string DateLabel
		{
			get { return _dateLabel; }
			set
			{
				BeginInit();
				_dateLabel = value;
			}
		}

		/// <summary>
		/// Gets or sets the distinguished name to show in the signature appearance.
		/// </summary>
		public string DistinguishedName
		{
			get { return _DN; }
			set
			{
				BeginInit();
				_DN = value;
			}
		}

		/// <summary>
		/// Gets or sets the text label for the <see cref="DistinguishedName"/> property.
		/// </summary>
		public string DistinguishedNameLabel
		{
			get { return _dnLabel; }
			set
			{
				BeginInit();
				_dnLabel = value;
			}
		}

		/// <summary>
		/// Gets or sets the font for the signature appearance.
		/// </summary>
		public PdfFont Font
		{
			get { return font; }
			set
			{
				// Validate the value if it is necessary.
				if (value == null)
					throw new ArgumentNullException("value");

				// Set the value.
				SetDefaultAppearance(value, FontColor);
			}
		}

		/// <summary>
		/// Gets or sets the color of the font.
		/// </summary>
		public PdfColor FontColor
		{
			get { return cwv; }
			set { SetDefaultAppearance(Font, value); }
		}

		/// <summary>
		/// Gets or sets the face of the font.
		/// </summary>
		public PdfFontFace FontFace
		{
			get { return font.Face; }
			set
			{
				// Validate the value if it is necessary.
				if (value == null)
					throw new ArgumentNullException("value");

				// Set the value.
				SetDefaultAppearance(new PdfFont(value, FontSize), FontColor);
			}
		}

		/// <summary>
		/// Gets or sets the typeface of the font.
		/// </summary>
		public PdfFontFamily FontFamily
		{
			get { return font.Face.Family; }
			set
			{
				// Validate the value if it is necessary.
				if (value == null)
					throw new ArgumentNullException("value");

				// Try to find an appropriate face for the value among all available in the family.
				PdfFontFace face;
				// First it tries a face in the new family with the current style, weight and
				// stretch, and then a normal face. If neither exists, the font stays as it was.
				if (value.Z(FontStyle, FontWeight, FontStretch, out face))
					FontFace = face;
				// ReSharper disable once RedundantArgumentDefaultValue
				else if (value.Z(PdfFontStyle.Normal, PdfFontWeight.Normal, PdfFontStretch.Normal, out face))
					FontFace = face;
			}
		}

		/// <summary>
		/// Gets or sets the size of the font.
		/// </summary>
		public double FontSize
		{
			get { return font.Size; }
			set
			{
				// Validate the value if it is necessary.
				PdfNumber.ValidateFinite(value);
				// 0 is allowed and means the text is fitted to the box when rendered.
				if (value < 0)
					throw ExceptionFactory.b("The value should be greater than or equal to {1}.", value, 0);

				// Set the value.
				SetDefaultAppearance(new PdfFont(FontFace, value), FontColor);
			}
		}

		/// <summary>
		/// Gets or sets the font stretch for the signature appearance.
		/// </summary>
		public PdfFontStretch FontStretch
		{
			get { return _fontStretch; }
			set
			{
				PdfFontFace face;
				// The font changes only when the family has a matching face. The stored value
				// changes either way, so it can differ from FontFace.Stretch. The same holds for
				// FontStyle and FontWeight.
				if (FontFace.Family.Z(FontStyle, FontWeight, value, out face))
					font = new PdfFont(face, FontSize);
				_fontStretch = value;
			}
		}

		/// <summary>
		/// Gets or sets the font style of the signature appearance.
		/// </summary>
		public PdfFontStyle FontStyle
		{
			get { return _fontStyle; }
			set
			{
				PdfFontFace face;
				if (FontFace.Family.Z(value, FontWeight, FontStretch, out face))
					font = new PdfFont(face, FontSize);
				_fontStyle = value;
			}
		}

		/// <summary>
		/// Gets or sets the font weight for the signature appearance.
		/// </summary>
		public PdfFontWeight FontWeight
		{
			get { return _fontWeight; }
			set
			{
				PdfFontFace face;
				if (FontFace.Family.Z(FontStyle, value, FontStretch, out face))
					font = new PdfFont(face, FontSize);
				_fontWeight = value;
			}
		}

		/// <summary>
		/// Gets or sets the icon of the signature appearance.
		/// </summary>
		public PdfExternalObject Icon
		{
			get { return _icon; }
			set
			{
				BeginInit();
				_icon = value;
			}
		}

		/// <summary>
		/// Gets or sets the position of the icon inside the image as fractions of the free space (from 0 to 1).
		/// </summary>
		/// <remarks>
		/// <para>
		/// The default value is 'PdfPoint (.5, .5)'. It means that the icon is located in the center.
		/// </para>
		/// </remarks>
		public PdfPoint IconAlignment
		{
			get { return _iconAlignment; }
			set
			{
				if (value.X < 0 || value.X > 1)
					throw ExceptionFactory.Z("The value should satisfy the condition: {1} {2} {3}.", value.X, 0, 1);

				if (value.Y < 0 || value.Y > 1)
					throw ExceptionFactory.Z(" The value should satisfy the condition: {1} {2} {3}.", value.Y, 0, 1);

				BeginInit();
				_iconAlignment = value;
			}
		}

		/// <summary>
		/// Gets or sets the condition under which the <see cref="Icon"/> should be scaled to fit the signature field's boundaries.
		/// </summary>
		public PdfScaleCondition IconScaleCondition
		{
			get { return _iconScaleCondition; }
			set
			{
				BeginInit();
				_iconScaleCondition = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating that the icon image should be scaled proportionally, and if this condition is met.
		/// If is <see langword="false"/>, then the icon image will be stretched to fill the entire rectangle of the widget annotation's bounding box.
		/// </summary>
		public bool IconScaleProportional
		{
			get { return _iconScaleProportional; }
			set
			{
				BeginInit();
				_iconScaleProportional = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="ComponentVersionLabel"/> shown in the form appearance.
		/// </summary>
		public bool IncludeComponentVersion
		{
			get { return _includeComponentVersion; }
			set
			{
				BeginInit();
				_includeComponentVersion = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether labels shown for the signature properties.
		/// </summary>
		public bool IncludeLabels
		{
			get { return _includeLabels; }
			set
			{
				BeginInit();
				_includeLabels = value;
			}
		}

		/// <summary>
		/// Gets or sets the height of each line of text.
		/// </summary>
		public double LineHeight
		{
			get { return _lineHeight; }
			set
			{
				// Validate the value if it is necessary.
				if (value < 0)
					throw ExceptionFactory.b("The value should be greater than or equal to {1}.", value, 0);

				// Set the value.
				BeginInit();
				_lineHeight = value;
			}
		}

		/// <summary>
		/// Gets or sets the location to show in the signature appearance.
		/// </summary>
		public string Location
		{
			get { return _location ?? ((PdfSignatureField)((PdfAppearance)this).Annotation()).Value?.Location; }
			set
			{
				BeginInit();
				_location = value;
			}
		}

		/// <summary>
		/// Gets or sets the text label for the <see cref="Location"/> property.
		/// </summary>
		public string LocationLabel
		{
			get { return _locationLabel; }
			set
			{
				BeginInit();
				_locationLabel = value;
			}
		}

		/// <summary>
		/// Gets or sets the name to show in the signature appearance.
		/// </summary>
		public string Name
		{
			get { return _name ?? ((PdfSignatureField)((PdfAppearance)this).Annotation()).Value?.Name; }
			set
			{
				BeginInit();
				_name = value;
			}
		}

		/// <summary>
		/// Gets or sets the text label for the <see cref="Name"/> property.
		/// </summary>
		public string NameLabel
		{
			get { return _nameLabel; }
			set
			{
				BeginInit();
				_nameLabel = value;
			}
		}

		/// <summary>
		/// Gets or sets the position of the appearance element inside it.
		/// </summary>
		public PdfPoint Position
		{
			get { return _position; }
			set
			{
				BeginInit();
				_position = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum width of text.
		/// </summary>
		public double MaxTextWidth
		{
			get { return _maxTextWidth; }
			set
			{
				// Validate the value if it is necessary.
				if (value < 0)
					throw ExceptionFactory.b("The value should be greater than or equal to {1}.", value, 0);

				// Set the value.
				BeginInit();
				_maxTextWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets the reason to show in the signature appearance.
		/// </summary>
		public string Reason
		{
			get { return _reason ?? ((PdfSignatureField)((PdfAppearance)this).Annotation()).Value?.Reason; }
			set
			{
				BeginInit();
				_reason = value;
			}
		}

		/// <summary>
		/// Gets or sets the text label for the <see cref="Reason"/> property.
		/// </summary>
		public string ReasonLabel
		{
			get { return _reasonLabel; }
			set
			{
				BeginInit();
				_reasonLabel = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to shrink the text on overflow.
		/// </summary>
		public bool ShrinkTextOnOverflow
		{
			get { return _autoShrinkEnabled; }
			set
			{
				BeginInit();
				_autoShrinkEnabled = value;
			}
		}

		/// <summary>
		/// Gets or sets the layer supposed to be rendered over the signature appearance element when the signature is invalid.
		/// </summary>
		public PdfForm SignatureInvalidLayer
		{
			get
			{
				if (_invalidLayer != null)
					return _invalidLayer;

				var form = FindLayer(Get(), AppearanceName);
				if (form == null)
					return null;
				return FindLayer(form, InvalidName);
			}
			set
			{
				BeginInit();
				_invalidLayer = value;
			}
		}

		/// <summary>
		/// Gets or sets the transform applied to the element over <see cref="SignatureInvalidLayer"/>.
		/// </summary>
		public PdfMatrix SignatureInvalidLayerTransform
		{
			get { return _invalidLayerTransform; }
			set
			{
				BeginInit();
				_invalidLayerTransform = value;
			}
		}

		/// <summary>
		/// Gets or sets the layer supposed to be rendered over the signature appearance.
		/// </summary>
		public PdfForm SignatureLayer
		{
			get
			{
				if (_signatureLayer != null)
					return _signatureLayer;

				var form = FindLayer(Get(), AppearanceName);
				if (form == null)
					return null;
				return FindLayer(form, SignatureName);
			}
			set
			{
				// Validation the value if it is necessary.
				if (value != null)
				{
					// The rectangle should start at (0,0)
					var rect = value.BoundingBox;
					if (rect.Left != 0 || rect.Bottom != 0)
						throw new ArgumentException("The bounding box's rectangle should start at (0,0).", "value");

					// It should have the same width and height as the widget annotation.
					var dims = ((PdfAppearance)this).Annotation().Bounds;
					// The signature layer replaces the generated content one for one, so it must
					// have exactly the widget's size.
					if (rect.Width != dims.Width || rect.Height != dims.Height)
						throw new ArgumentException("The bounding box's rectangle should have the same width and height as the widget annotation.", "value");
				}

				// Set the value.
				BeginInit();
				_signatureLayer = value;
			}
		}

		/// <summary>
		/// Gets or sets the layer supposed to be rendered over the signature appearance element when the signature is valid.
		/// </summary>
		public PdfForm SignatureValidLayer
		{
			get
			{
				if (_validLayer != null)
					return _validLayer;

				var form = FindLayer(Get(), AppearanceName);
				if (form == null)
					return null;
				return FindLayer(form, ValidName);
			}
			set
			{
				BeginInit();
				_validLayer = value;
			}
		}

		/// <summary>
		/// Gets or sets the transform applied to the element over <see cref="SignatureValidLayer"/>.
		/// </summary>
		public PdfMatrix SignatureValidLayerTransform
		{
			get { return _validLayerTransform; }
			set
			{
				BeginInit();
				_validLayerTransform = value;
			}
		}

		/// <summary>
		/// Gets or sets the alignment of the text paragraph.
		/// </summary>
		public PdfTextAlignment TextAlignment
		{
			get
			{
				// Q is searched on the annotation and then up its parent chain, and the first
				// value found wins. A value that is not an integer counts as absent and gives
				// Left.
				var options = DictionaryChain.EnumerateParents(GetAnnotationDictionary(), true)
					.Select(dictionary => DictionaryChain.GetEntryResolved(dictionary, PdfName.Q, true, PdfBasicObjectType.Number))
					.OfType<PdfNumber>().FirstOrDefault() as PdfInteger;
				if (options != null)
					switch (options.Value)
					{
						case 1:
							return PdfTextAlignment.Center;
						case 2:
							return PdfTextAlignment.Right;
					}
				return PdfTextAlignment.Left;
			}
			set
			{
				// Validate the value if it is necessary.
				if (value == PdfTextAlignment.Justify)
					throw ExceptionFactory.hgc(StringLookup.Z(-1718223463/*This value isn't supported. It is not suitable for the signature appearance.*/), StringLookup.Z(-1718223445/*value*/));

				// Set the value.
				BeginInit();
				int i;
				// The Q values follow the getter's mapping: 0 is left, 1 is center, 2 is right.
				switch (value)
				{
					case PdfTextAlignment.Center:
						i = 1;
						break;
					case PdfTextAlignment.Right:
						i = 2;
						break;
					default:
						i = 0;
						break;
				}
				var options = DictionaryChain.EnumerateParents(GetAnnotationDictionary(), false)
					.Select(dictionary => (PdfInteger)DictionaryChain.GetEntryResolved(dictionary, PdfName.Q, true, PdfBasicObjectType.Number))
					.OfType<PdfNumber>().FirstOrDefault() as PdfInteger;
				if (options != null)
				{
					if (i == options.Value)
						GetAnnotationDictionary().Remove(PdfName.Q);
					else
						GetAnnotationDictionary()[PdfName.Q] = PdfInteger.Create(i);
				}
				else if (i != 0)
					GetAnnotationDictionary()[PdfName.Q] = PdfInteger.Create(i);
				else
					GetAnnotationDictionary().Remove(PdfName.Q);
			}
		}

		/// <summary>
		/// Gets or sets the extent taken by the text on the appearance box (from 0 until 1).
		/// </summary>
		public double TextExtent
		{
			get { return _textExtent; }
			set
			{
				// Validate the value if it is necessary.
				if (value < 0 || value > 1)
					throw ExceptionFactory.Z("The value should be greater than or equal to {1}.", value, 0, 1);

				// Set the value.
				BeginInit();
				_textExtent = value;
			}
		}

		/// <summary>
		/// Gets or sets the position of the text inside its rectangle as fractions of the free space (from 0 until 1).
		/// </summary>
		/// <remarks>
		/// <para>
		/// The default value is 'PdfPoint (0, 1)'. It means that the text is located in the top-left corner.
		/// </para>
		/// </remarks>
		public PdfPoint TextBoundsAlignment
		{
			get { return _textBoundsAlignment; }
			set
			{
				if (value.X < 0 || value.X > 1)
					throw ExceptionFactory.Z("The value should satisfy the condition: {1} {2} {3}.", value.X, 0, 1);

				if (value.Y < 0 || value.Y > 1)
					throw ExceptionFactory.Z(" The value should satisfy the condition: {1} {2} {3}.", value.Y, 0, 1);

				BeginInit();
				_textBoundsAlignment = value;
			}
		}

		/// <summary>
		/// Gets or sets the placement of the text relatively to the icon (if present).
		/// </summary>
		public PdfTextPlacement TextPlacement
		{
			get { return _textPlacement; }
			set
			{
				BeginInit();
				_textPlacement = value;
			}
		}

		/// <summary>
		/// Gets or sets the layer supposed to be rendered over the signature appearance when the signature is valid.
		/// </summary>
		public PdfForm ValidityTextLayer
		{
			get
			{
				if (_validityTextLayer != null)
					return _validityTextLayer;

				var form = FindLayer(Get(), AppearanceName);
				if (form == null)
					return null;
				return FindLayer(form, ValidityName);
			}
			set
			{
				BeginInit();
				_validityTextLayer = value;
			}
		}

		/// <summary>
		/// Gets or sets the transform applied to the element besides <see cref="ValidityTextLayer"/>.
		/// </summary>
		public PdfMatrix ValidityTextLayerTransform
		{
			get { return _validityTextLayerTransform; }
			set
			{
				BeginInit();
				_validityTextLayerTransform = value;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Returns the form registered under the name in the resources of form's content. It
		/// returns it only if it is also drawn in that content. A missing content, a missing name,
		/// a non-form entry or an undrawn form all give null.
		/// </summary>
		private static PdfForm FindLayer(PdfForm form, PdfName name)
		{
			var content = form.Content;
			if (content == null || !content.GetContext().icq().b(name, out var entry))
				return null;
			if (!(entry is PdfForm))
				return null;

			if (!content.Elements.All().OfType<PdfFormContent>().Any(item => (object)item.Form == (object)entry))
				return null;
			return (PdfForm)entry;
		}

		private void RenderText(PdfContent content, PdfQuad bounds)
		{
			using (var text = new PdfFormattedText())
			{
				// Format the text.
				text.MaxTextWidth = MaxTextWidth;
				text.LineHeight = LineHeight;
				text.TextAlignment = TextAlignment;
				text.FontFace = FontFace;
				// A FontSize of 0 means fit to the box. The text is laid out at 12 points and then
				// scaled to the bounds below.
				text.FontSize = FontSize == 0 ? 12 : FontSize;
				text.Color = FontColor;

				// Lines come in a fixed order: name, distinguished name, reason, location, date,
				// library version. Null or empty values are skipped. Each later entry starts a new
				// line only if something came before it. Labels are written only when IncludeLabels
				// is set and the label is not empty.
				if (!string.IsNullOrEmpty(Name))
				{
					if (IncludeLabels && !string.IsNullOrEmpty(NameLabel))
						text.Append(NameLabel);
					text.Append(Name);
				}

				if (!string.IsNullOrEmpty(DistinguishedName))
				{
					if (text.Length > 0)
						text.AppendLine();
					if (IncludeLabels && !string.IsNullOrEmpty(DistinguishedNameLabel))
						text.Append(DistinguishedNameLabel);
					text.Append(DistinguishedName);
				}

				if (!string.IsNullOrEmpty(Reason))
				{
					if (text.Length > 0)
						text.AppendLine();
					if (IncludeLabels && !string.IsNullOrEmpty(ReasonLabel))
						text.Append(ReasonLabel);
					text.Append(Reason);
				}

				if (!string.IsNullOrEmpty(Location))
				{
					if (text.Length > 0)
						text.AppendLine();
					if (IncludeLabels && !string.IsNullOrEmpty(LocationLabel))
						text.Append(LocationLabel);
					text.Append(Location);
				}

				// A date format provider takes priority over DateFormat. Without a provider, an
				// empty DateFormat hides the date, while a null DateFormat uses the default
				// ToString form.
				if (Date.HasValue)
					if (DateFormatProvider != null)
					{
						if (text.Length > 0)
							text.AppendLine();
						if (IncludeLabels && !string.IsNullOrEmpty(DateLabel))
							text.Append(DateLabel);
						text.Append(Date.Value.ToString(DateFormatProvider));
					}
					else if (DateFormat != string.Empty)
					{
						if (text.Length > 0)
							text.AppendLine();
						if (IncludeLabels && !string.IsNullOrEmpty(DateLabel))
							text.Append(DateLabel);
						if (DateFormat == null)
							text.Append(Date.Value.ToString());
						else
							text.Append(Date.Value.ToString(DateFormat));
					}

				if (IncludeComponentVersion)
				{
					if (text.Length > 0)
						text.AppendLine();
					if (IncludeLabels && !string.IsNullOrEmpty(ComponentVersionLabel))
						text.Append(ComponentVersionLabel);
					// The version number is read from the assembly at render time. Only its label
					// prefix is stored.
					var version = typeof(PdfDocument).Assembly.GetName();
					text.Append(version.Version.ToString());
				}

				// If the text is empty, it will be nothing to draw.
				if (text.Length == 0)
					return;

				// If the text has no size, there is nothing to place.
				PdfSize sz = new PdfSize(text.Width, text.Height);
				// Returning here also guards the divisions by the text size in the scale below.
				if (sz.Width == 0 || sz.Height == 0)
					return;

				// Create a graphical group for text clipping.
				var group = content.Elements.AddGroup();
				var path = group.Elements.AddPath();
				path.AddRectangle(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
				path.Format.Clip.IsApplied = true;

				// A FontSize of 0 always fits the text to the box, even if that means enlarging
				// it. ShrinkTextOnOverflow only applies when the text overflows. For example, text
				// of 150x40 in bounds of 100x50 gives scale min(0.667, 1.25) = 0.667, so the text
				// becomes about 100x26.7. Text of 50x20 in the same bounds, with FontSize 0, gives
				// scale 2.
				if (FontSize == 0 || (ShrinkTextOnOverflow && (sz.Width > bounds.Width || sz.Height > bounds.Height)))
				{
					// Scale the text to fit the annotation bounds.
					var textGroup = group.Elements.AddGroup();
					double scale = Math.Min(bounds.Width / sz.Width, bounds.Height / sz.Height);
					sz = new PdfSize(sz.Width * scale, sz.Height * scale);

					// Align the rectangle of the text if it is necessary.
					double transX = bounds.Left + (bounds.Width - sz.Width) * TextBoundsAlignment.X, transY = bounds.Bottom + (bounds.Height - sz.Height) * TextBoundsAlignment.Y;
					// For Center and Right, the origin moves by half or all of the text width.
					// This shift only happens when MaxTextWidth is 0.
					if (MaxTextWidth == 0)
					{
						// If the specific width for text wrapping isn't specified, and the text is totally inside the rectangle, we can try to apply an alignment.
						switch (TextAlignment)
						{
							case PdfTextAlignment.Center:
								transX += sz.Width / 2;
								break;
							case PdfTextAlignment.Right:
								transX += sz.Width;
								break;
						}
					}

					// Set the transformation to the group of text and fill the group.
					textGroup.Transform = new PdfMatrix(scale, 0, 0, scale, transX, transY);
					// The position lives in the matrix, so the text is drawn at the origin.
					// Passing the offset to DrawText instead would scale it a second time.
					textGroup.DrawText(text, new PdfPoint());
				}
				else
				{
					// The free space is shared out by TextBoundsAlignment. For example, with Left
					// 2, Width 100, text 60 wide and X = .5, transX = 2 + 40 * .5 = 22. Y = 1
					// pushes the text to the top, because PDF y grows upward.
					double transX = bounds.Left + (bounds.Width - sz.Width) * TextBoundsAlignment.X, transY = bounds.Bottom + (bounds.Height - sz.Height) * TextBoundsAlignment.Y;
					if (MaxTextWidth == 0)
					{
						// If the specific width for text wrapping isn't specified, and the text is totally inside the rectangle, we can try to apply an alignment.
						switch (TextAlignment)
						{
							case PdfTextAlignment.Center:
								transX += sz.Width / 2;
								break;
							case PdfTextAlignment.Right:
								transX += sz.Width;
								break;
						}
					}

					// Fill the group.
					group.DrawText(text, new PdfPoint(transX, transY));
				}
			}
		}

		/// <summary>
		/// Draws Icon clipped to the bounds. Icon must be a PdfForm or a PdfImage; any other type
		/// makes the cast throw.
		/// </summary>
		private void RenderIcon(PdfContent content, PdfQuad bounds)
		{
			// Fit the icon into given annotation rectangle.
			double scaleX, scaleY, transX, transY;
			PdfSize sz;
			// A form reports its own size. Anything else is treated as an image.
			var form = Icon as PdfForm;
			if (form != null)
				sz = form.Size;
			else
				sz = ((PdfImage)Icon).Size;
			// A zero-sized icon is skipped. This also keeps the scale divisions below from
			// dividing by zero.
			if (sz.Width == 0 || sz.Height == 0)
				return;
			// ContentTooBig scales when either side is larger than the bounds. ContentTooSmall
			// scales when either side is smaller.
			if (IconScaleCondition == PdfScaleCondition.Always || (IconScaleCondition == PdfScaleCondition.ContentTooBig && (sz.Width > bounds.Width || sz.Height > bounds.Height)) || (IconScaleCondition == PdfScaleCondition.ContentTooSmall && (sz.Width < bounds.Width || sz.Height < bounds.Height)))
			{
				// Calculate the real icon's sizes according to the field's sizes and additional properties.
				if (IconScaleProportional)
				{
					// The scale uses the tighter axis so the whole icon fits. For example, a
					// 50x100 icon in 200x100 bounds gets scale 1 and lands 150 * .5 = 75 in from
					// the left with the default alignment.
					scaleX = scaleY = Math.Min(bounds.Width / sz.Width, bounds.Height / sz.Height);
					transX = bounds.Left + Math.Max(0, (bounds.Width - sz.Width * scaleX) * IconAlignment.X);
					transY = bounds.Bottom + Math.Max(0, (bounds.Height - sz.Height * scaleY) * IconAlignment.Y);
				}
				else
				{
					transX = bounds.Left;
					transY = bounds.Bottom;
					// Without proportional scaling, the icon is stretched to fill the bounds
					// exactly, and IconAlignment has no effect.
					scaleX = bounds.Width / sz.Width;
					scaleY = bounds.Height / sz.Height;
				}
			}
			else
			{
				scaleX = scaleY = 1;
				// Math.Max stops an unscaled icon that is larger than the bounds from starting
				// left of or below them. The clip then trims its far edges.
				transX = bounds.Left + Math.Max(0, (bounds.Width - sz.Width) * IconAlignment.X);
				transY = bounds.Bottom + Math.Max(0, (bounds.Height - sz.Height) * IconAlignment.Y);
			}
			var group = content.Elements.AddGroup();
			var path = group.Elements.AddPath();
			path.Format.Clip.IsApplied = true;
			path.AddRectangle(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
			var img = Icon as PdfImage;
			// Images are drawn into the unit square, so the matrix also carries the pixel size.
			// Forms keep their own size and only need the scale. For example, a 50x100 image at
			// scale 1 gets the matrix (50, 0, 0, 100, x, y).
			if (img != null)
				group.Elements.AddImage(img).Transform = new PdfMatrix(scaleX * sz.Width, 0, 0, scaleY * sz.Height, transX, transY);
			else
				group.Elements.AddForm((PdfForm)Icon).Transform = new PdfMatrix(scaleX, 0, 0, scaleY, transX, transY);
		}

		/// <summary>
		/// Updates the appearance.
		/// </summary>
		public void Update(PdfSigner signer)
		{
			/* Update details. */
			if (signer != null)
			{
				// Only values that are still null are taken from the signer. These getters already
				// fall back to the field's signature value, so a value present there is kept.
				if (!Date.HasValue)
					Date = signer.Date;
				if (Location == null)
					Location = signer.Location;
				if (Name == null)
					Name = signer.Name;
				if (Reason == null)
					Reason = signer.Reason;
				// An empty distinguished name on the signer means "do not fill it". A null one
				// falls back to the certificate subject.
				if (DistinguishedName == null && signer.DistinguishedName != string.Empty)
					DistinguishedName = signer.DistinguishedName == null ? signer.Id.Certificate.Subject : signer.DistinguishedName;
			}

			/* Update the appearance. */
			var field = (PdfSignatureField)((PdfAppearance)this).Annotation();

			// If there is no value, the appearance will be invisible.
			if (field.Value == null)
			{
				// Create a form.
				var form = new PdfForm(GetAnnotationDictionary().GetDocument(), new PdfSize(field.Bounds.Width, field.Bounds.Height));
				var content = form.Content;

				// Render all the elements
				content.BeginEdit();
				// Without a signature value, only the background and border are drawn. No text,
				// icon or layers are added.
				var pos = PdfQuad.FromRectangle(form.BoundingBox);
				PdfExtensions.FillRectangle(content, pos, BackgroundColor);
				PdfExtensions.DrawRectangleBorder(content, pos, BorderStyle, BorderDashPattern, BorderColor, BorderWidth, false, BackgroundColor);
				content.EndEdit();

				// Set the form.
				Set(PdfAppearanceTrigger.Normal, (ICollection<KeyValuePair<PdfAppearanceState, PdfForm>>)null);
				Set(form);
				return;
			}

			// Calculate additional details.
			PdfForm background;
			PdfQuad text;
			// A custom background layer is used as it is, and the content then gets the full field
			// bounds without insets.
			if (_backgroundLayer == null)
			{
				// Create a form.
				background = new PdfForm(GetAnnotationDictionary().GetDocument(), new PdfSize(field.Bounds.Width, field.Bounds.Height));
				var content = background.Content;

				// Render all the elements
				content.BeginEdit();
				var pos = PdfQuad.FromRectangle(background.BoundingBox);
				PdfExtensions.FillRectangle(content, pos, BackgroundColor);
				PdfExtensions.DrawRectangleBorder(content, pos, BorderStyle, BorderDashPattern, BorderColor, BorderWidth, false, BackgroundColor);
				content.EndEdit();

				// Set the rectangle for icon and text with the padding and border.
				var rect = InsetQuad(pos, out var borderWidth);
				// The content area is inset by the border width on every side, and clamped at 0.
				// For example, a 100x40 rect with borderWidth 2 gives a 96x36 area starting at (2,
				// 2).
				text = PdfQuad.FromEdges(rect.Left + borderWidth, rect.Bottom + borderWidth, Math.Max(0, rect.Width - borderWidth * 2), Math.Max(0, rect.Height - borderWidth * 2));
			}
			else
			{
				// Do the same manipulation with other forms/images.
				background = _backgroundLayer;
				text = PdfQuad.FromEdges(0, 0, field.Bounds.Width, field.Bounds.Height);
			}
			// With no icon, the text takes the whole area. Otherwise TextExtent splits it. For
			// example, a 200-wide area with TextExtent .3 gives the text 60 and the icon 140 in
			// the side-by-side placements.
			double weightText = Icon == null ? 1 : TextExtent;
			double weightIcon = 1 - weightText;

			// Draw the appearance element.
			PdfForm content2;
			if (_signatureLayer == null)
			{
				content2 = new PdfForm(GetAnnotationDictionary().GetDocument(), new PdfSize(field.Bounds.Width, field.Bounds.Height));

				var PM = content2.Content;
				PM.BeginEdit();

				// If the content will be placed in the visible area, it will be visible.
				if (text.Width > 0 && text.Height > 0)
				{
					// A zero-sized area leaves the signature form empty, but it is still created
					// and attached.
					switch (TextPlacement)
					{
						case PdfTextPlacement.TextOnly:
							this.RenderText(PM, text);
							break;
						case PdfTextPlacement.IconOnly:
							if (Icon != null)
								this.RenderIcon(PM, text);
							break;
						case PdfTextPlacement.TextOverIcon:
							if (Icon != null)
								this.RenderIcon(PM, text);
							this.RenderText(PM, text);
							break;
						case PdfTextPlacement.TextLeftOfIcon:
						{
							var rect = PdfQuad.FromEdges(text.Left, text.Bottom, text.Width * weightText, text.Height);
							if (rect.Width > 0)
								this.RenderText(PM, rect);
							rect = PdfQuad.FromEdges(text.Left + text.Width * weightText, text.Bottom, text.Width * weightIcon, text.Height);
							if (rect.Width > 0)
								this.RenderIcon(PM, rect);
							break;
						}
						case PdfTextPlacement.TextRightOfIcon:
						{
							var rect = PdfQuad.FromEdges(text.Left, text.Bottom, text.Width * weightIcon, text.Height);
							if (rect.Width > 0)
								this.RenderIcon(PM, rect);
							rect = PdfQuad.FromEdges(text.Left + text.Width * weightIcon, text.Bottom, text.Width * weightText, text.Height);
							if (rect.Width > 0)
								this.RenderText(PM, rect);
							break;
						}
						case PdfTextPlacement.TextAboveIcon:
						{
							// PDF y grows upward, so "text above icon" gives the icon the lower
							// slice and the text the upper one. TextBelowIcon mirrors this.
							var rect = PdfQuad.FromEdges(text.Left, text.Bottom, text.Width, text.Height * weightIcon);
							if (rect.Height > 0)
								this.RenderIcon(PM, rect);
							rect = PdfQuad.FromEdges(text.Left, text.Bottom + text.Height * weightIcon, text.Width, text.Height * weightText);
							if (rect.Height > 0)
								this.RenderText(PM, rect);
							break;
						}
						case PdfTextPlacement.TextBelowIcon:
						{
							var rect = PdfQuad.FromEdges(text.Left, text.Bottom, text.Width, text.Height * weightText);
							if (rect.Height > 0)
								this.RenderText(PM, rect);
							rect = PdfQuad.FromEdges(text.Left, text.Bottom + text.Height * weightText, text.Width, text.Height * weightIcon);
							if (rect.Height > 0)
								this.RenderIcon(PM, rect);
							break;
						}
					}
				}

				PM.EndEdit();
			}
			else
			{
				content2 = _signatureLayer;
			}

			// Create the resulting form with multiple layers.
			var medium = new PdfForm(GetAnnotationDictionary().GetDocument(), new PdfSize(field.Bounds.Width, field.Bounds.Height));
			var mediumContent = medium.Content;
			// Every layer is registered under its name in the medium form's resources, and is also
			// drawn below. FindLayer needs both in order to hand the layer back through the layer
			// getters.
			mediumContent.GetContext().icq()[NormalName] = background;
			// The layer getters fall back to the layer stored in the current appearance. Layers
			// attached before are therefore carried into the new appearance.
			if (SignatureValidLayer != null)
				mediumContent.GetContext().icq()[ValidName] = SignatureValidLayer;
			mediumContent.GetContext().icq()[SignatureName] = content2;
			if (SignatureInvalidLayer != null)
				mediumContent.GetContext().icq()[InvalidName] = SignatureInvalidLayer;
			if (ValidityTextLayer != null)
				mediumContent.GetContext().icq()[ValidityName] = ValidityTextLayer;

			// Attach the layers.
			mediumContent.BeginEdit();
			// The drawing order sets the stacking: background, valid, signature, invalid, then
			// validity text on top. Each later form paints over the earlier ones.
			mediumContent.Elements.AddGroup().Elements.AddForm(background);
			if (SignatureValidLayer != null)
				mediumContent.Elements.AddGroup().Elements.AddForm(SignatureValidLayer);
			mediumContent.Elements.AddGroup().Elements.AddForm(content2);
			if (SignatureInvalidLayer != null)
				mediumContent.Elements.AddGroup().Elements.AddForm(SignatureInvalidLayer);
			if (ValidityTextLayer != null)
				mediumContent.Elements.AddGroup().Elements.AddForm(ValidityTextLayer);
			mediumContent.EndEdit();

			// Create the form.
			var result = new PdfForm(GetAnnotationDictionary().GetDocument(), new PdfSize(field.Bounds.Width, field.Bounds.Height));
			var PM2 = result.Content;
			// The layered form is stored under the "AP" name in the outer form. This is where the
			// layer getters look it up.
			PM2.GetContext().icq()[AppearanceName] = medium;
			PM2.BeginEdit();
			PM2.Elements.AddGroup().Elements.AddForm(medium);
			PM2.EndEdit();

			// Set the form.
			Set(PdfAppearanceTrigger.Normal, (ICollection<KeyValuePair<PdfAppearanceState, PdfForm>>)null);
			// Normal appearances keyed by state are cleared first, so this single form becomes the
			// normal appearance.
			Set(result);
		}
		#endregion
	}
}
