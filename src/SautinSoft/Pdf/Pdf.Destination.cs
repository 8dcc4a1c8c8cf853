using SautinSoft.Pdf.Objects;
using System;
using System.Linq;
namespace SautinSoft.Pdf
{
	/// <summary>
	/// Wraps a destination array laid out as [page or page number, view name, parameters...]. For
	/// FitR the parameters are left, bottom, right, top at indexes 2 to 5. For XYZ they are left,
	/// top, zoom at indexes 2 to 4.
	/// </summary>
	public sealed class PdfDestination : PdfObject
	{
		private readonly PdfArray dck;

		/// <summary>
		/// Gets or sets page reference (as an indirect reference to the
		/// page object) for current destination object.
		/// <para>Page reference is the first parameter of the destination object.</para>
		/// </summary>
		public PdfPage Page
		{
			get
			{
				// Page and PageNumber share index 0. Each returns null when that slot holds the
				// other kind.
				PdfDictionary dictionary = ObjectEnumerations.GetResolvedItem(dck, 0, true) as PdfDictionary;
				if (dictionary == null)
				{
					return default(PdfPage);
				}
				// Reuses the PdfPage already wrapping this dictionary, so repeated reads give the
				// same instance.
				return (PdfPage)dictionary.GetOrCreate(() => PdfPageObject.CreateFromDictionary(dictionary));
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(StringLookup.Z(-1718245739));
				}
				dck[0] = value.GetDictionary().Indirect;
			}
		}
		/// <summary>
		/// Gets or sets page number (as a zero-based integer value) for
		/// current destination object.
		/// <para>Page number is the first parameter of the destination object.</para>
		/// </summary>
		public int? PageNumber
		{
			get
			{
				PdfInteger pdfInteger = ObjectEnumerations.GetResolvedItem(dck, 0, true) as PdfInteger;
				if (pdfInteger == null)
				{
					return default(int?);
				}
				return new int?(pdfInteger.Value);
			}
			set
			{
				if (!value.HasValue)
				{
					throw new ArgumentNullException(StringLookup.Z(-1718245726));
				}
				// Page numbers are zero-based, so only negatives are rejected.
				if (value.Value < 0)
				{
					throw ExceptionFactory.b(new object[]
					{
						StringLookup.Z(-1718217828),
						value,
						0
					});
				}
				dck[0] = PdfInteger.Create(value.Value);
			}
		}
		/// <summary>
		/// Gets type of the different view of the destination area. 'null' in case of error.
		/// <para>View type is the second parameter of the destination object.</para>
		/// </summary>
		public PdfDestinationViewType ViewType
		{
			get
			{
				PdfDestinationViewType result = default(PdfDestinationViewType);
				// A missing, unknown or XYZ name all map to LeftTopZoom.
				PdfName pdfName = ObjectEnumerations.GetItemOrDefault(dck, 1, PdfName.Empty);
				if (PdfName.Fit.Equals(pdfName))
				{
					result = PdfDestinationViewType.FitPage;
				}
				else if (PdfName.FitH.Equals(pdfName))
				{
					result = PdfDestinationViewType.FitPageHorizontal;
				}
				else if (PdfName.FitV.Equals(pdfName))
				{
					result = PdfDestinationViewType.FitPageVertical;
				}
				else if (PdfName.FitR.Equals(pdfName))
				{
					result = PdfDestinationViewType.FitRectangle;
				}
				else if (PdfName.FitB.Equals(pdfName))
				{
					result = PdfDestinationViewType.FitContent;
				}
				else if (PdfName.FitBH.Equals(pdfName))
				{
					result = PdfDestinationViewType.FitContentHorizontal;
				}
				else if (PdfName.FitBV.Equals(pdfName))
				{
					result = PdfDestinationViewType.FitContentVertical;
				}
				else
				{
					result = PdfDestinationViewType.LeftTopZoom;
				}
				return result;
			}
		}
		/// <summary>
		/// Gets or sets left parameter (as a floating-point value) for
		/// current destination object. If left parameter is not provided
		/// by view type then null will be returned.
		/// <para>Left parameter is the third parameter for the
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.LeftTopZoom" />, 
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.FitPageVertical" />,
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.FitRectangle" />,
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.FitContentVertical" /> 
		/// view types of destination object.</para>
		/// </summary>
		/// <exception cref="T:SautinSoft.Pdf.NotSupportedException">
		/// If <see cref="P:SautinSoft.Pdf.PdfDestination.ViewType" /> is not
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.LeftTopZoom" />, 
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.FitPageVertical" />,
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.FitRectangle" />, or
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.FitContentVertical" />.
		/// </exception>
		public double? Left
		{
			get
			{
				PdfDestinationViewType viewType = ViewType;
				// The getter returns null for other view types, while the setter throws.
				if (viewType == PdfDestinationViewType.LeftTopZoom || viewType == PdfDestinationViewType.FitPageVertical || viewType == PdfDestinationViewType.FitRectangle || viewType == PdfDestinationViewType.FitContentVertical)
				{
					PdfNumber pdfNumber = ObjectEnumerations.GetResolvedItem(dck, 2, true) as PdfNumber;
					if (pdfNumber != null)
					{
						return new double?(pdfNumber.Value);
					}
				}
				return default(double?);
			}
			set
			{
				if (!value.HasValue)
				{
					throw new ArgumentNullException(StringLookup.Z(-1718245713));
				}
				PdfDestinationViewType viewType = ViewType;
				if (viewType != PdfDestinationViewType.LeftTopZoom && viewType != PdfDestinationViewType.FitPageVertical && viewType != PdfDestinationViewType.FitRectangle && viewType != PdfDestinationViewType.FitContentVertical)
				{
					throw ExceptionFactory.hgk(new object[]
					{
						StringLookup.Z(-1718245708),
						StringLookup.Z(-1718246075),
						StringLookup.Z(-1718246053),
						StringLookup.Z(-1718246035),
						StringLookup.Z(-1718246142)
					});
				}
				dck[2] = PdfNumber.Create(value.Value);
			}
		}
		/// <summary>
		/// Gets or sets top parameter (as a floating-point value) for
		/// current destination object. If top parameter is not provided
		/// by view type then null will be returned.
		/// <para>Top parameter is the fourth parameter for the
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.LeftTopZoom" />,
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.FitPageHorizontal" />,
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.FitRectangle" />,
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.FitContentHorizontal" />  
		/// view types of destination object.</para>
		/// </summary>
		/// <exception cref="T:SautinSoft.Pdf.NotSupportedException">
		/// If <see cref="P:SautinSoft.Pdf.PdfDestination.ViewType" /> is not
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.LeftTopZoom" />, 
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.FitPageHorizontal" />,
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.FitRectangle" />, or
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.FitContentHorizontal" />.
		/// </exception>
		public double? Top
		{
			get
			{
				// Top moves with the view type: index 2 for FitH and FitBH, 3 for XYZ, 5 for FitR.
				if (ViewType == PdfDestinationViewType.FitPageHorizontal || ViewType == PdfDestinationViewType.FitContentHorizontal)
				{
					PdfNumber pdfNumber = ObjectEnumerations.GetResolvedItem(dck, 2, true) as PdfNumber;
					if (pdfNumber == null)
					{
						return default(double?);
					}
					return new double?(pdfNumber.Value);
				}
				if (ViewType == PdfDestinationViewType.LeftTopZoom)
				{
					PdfNumber pdfNumber2 = ObjectEnumerations.GetResolvedItem(dck, 3, true) as PdfNumber;
					if (pdfNumber2 == null)
					{
						return default(double?);
					}
					return new double?(pdfNumber2.Value);
				}
				if (ViewType == PdfDestinationViewType.FitRectangle)
				{
					PdfNumber pdfNumber3 = ObjectEnumerations.GetResolvedItem(dck, 5, true) as PdfNumber;
					if (pdfNumber3 == null)
					{
						return default(double?);
					}
					return new double?(pdfNumber3.Value);
				}
				return default(double?);
			}
			set
			{
				if (!value.HasValue)
				{
					throw new ArgumentNullException(StringLookup.Z(-1718246119));
				}
				PdfDestinationViewType viewType = ViewType;
				if (viewType != PdfDestinationViewType.LeftTopZoom && viewType != PdfDestinationViewType.FitPageHorizontal && viewType != PdfDestinationViewType.FitRectangle && viewType != PdfDestinationViewType.FitContentHorizontal)
				{
					throw ExceptionFactory.hgk(new object[]
					{
						StringLookup.Z(-1718245708),
						StringLookup.Z(-1718246075),
						StringLookup.Z(-1718246106),
						StringLookup.Z(-1718246035),
						StringLookup.Z(-1718246082)
					});
				}
				// Must pick the same index the getter reads for this view type.
				if (ViewType == PdfDestinationViewType.FitPageHorizontal || ViewType == PdfDestinationViewType.FitContentHorizontal)
				{
					dck[2] = PdfNumber.Create(value.Value);
				}
				else if (ViewType == PdfDestinationViewType.LeftTopZoom)
				{
					dck[3] = PdfNumber.Create(value.Value);
				}
				else
				{
					dck[5] = PdfNumber.Create(value.Value);
				}
			}
		}
		/// <summary>
		/// Gets or sets right parameter (as a floating-point value) for
		/// current destination object. If right parameter is not provided
		/// by view type then null will be returned.
		/// <para>Right parameter is the fifth parameter for the
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.FitRectangle" />  
		/// view type of destination object.</para>
		/// </summary>
		/// <exception cref="T:SautinSoft.Pdf.NotSupportedException">
		/// If <see cref="P:SautinSoft.Pdf.PdfDestination.ViewType" /> is not
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.FitRectangle" />.
		/// </exception>
		public double? Right
		{
			get
			{
				PdfDestinationViewType viewType = ViewType;
				if (viewType == PdfDestinationViewType.FitRectangle)
				{
					PdfNumber pdfNumber = ObjectEnumerations.GetResolvedItem(dck, 4, true) as PdfNumber;
					if (pdfNumber != null)
					{
						return new double?(pdfNumber.Value);
					}
				}
				return default(double?);
			}
			set
			{
				if (!value.HasValue)
				{
					throw new ArgumentNullException(StringLookup.Z(-1718245925));
				}
				PdfDestinationViewType viewType = ViewType;
				if (viewType != PdfDestinationViewType.FitRectangle)
				{
					throw ExceptionFactory.hgk(new object[]
					{
						StringLookup.Z(-1718245708),
						StringLookup.Z(-1718246035)
					});
				}
				dck[4] = PdfNumber.Create(value.Value);
			}
		}
		/// <summary>
		/// Gets or sets bottom parameter (as a floating-point value) for
		/// current destination object. If bottom parameter is not provided
		/// by view type then null will be returned.
		/// <para>Bottom parameter is the sixth parameter for the
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.FitRectangle" />  
		/// view type of destination object.</para>
		/// </summary>
		/// <exception cref="T:SautinSoft.Pdf.NotSupportedException">
		/// If <see cref="P:SautinSoft.Pdf.PdfDestination.ViewType" /> is not
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.FitRectangle" />.
		/// </exception>
		public double? Bottom
		{
			get
			{
				PdfDestinationViewType viewType = ViewType;
				if (viewType == PdfDestinationViewType.FitRectangle)
				{
					// For FitR, bottom comes before right and top, at index 3.
					PdfNumber pdfNumber = ObjectEnumerations.GetResolvedItem(dck, 3, true) as PdfNumber;
					if (pdfNumber != null)
					{
						return new double?(pdfNumber.Value);
					}
				}
				return default(double?);
			}
			set
			{
				if (!value.HasValue)
				{
					throw new ArgumentNullException(StringLookup.Z(-1718245920));
				}
				PdfDestinationViewType viewType = ViewType;
				if (viewType != PdfDestinationViewType.FitRectangle)
				{
					throw ExceptionFactory.hgk(new object[]
					{
						StringLookup.Z(-1718245708),
						StringLookup.Z(-1718246035)
					});
				}
				dck[3] = PdfNumber.Create(value.Value);
			}
		}
		/// <summary>
		/// Gets or sets zoom parameter (as a floating-point value) for
		/// current destination object. If zoom parameter is not provided
		/// by view type then null will be returned.
		/// <para>Zoom parameter is the fourth parameter for the
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.LeftTopZoom" />  
		/// view type of destination object.</para>
		/// </summary>
		/// <exception cref="T:SautinSoft.Pdf.NotSupportedException">
		/// If <see cref="P:SautinSoft.Pdf.PdfDestination.ViewType" /> is not
		/// <see cref="F:SautinSoft.Pdf.PdfDestinationViewType.LeftTopZoom" />.
		/// </exception>
		public double? Zoom
		{
			get
			{
				PdfDestinationViewType viewType = ViewType;
				if (viewType == PdfDestinationViewType.LeftTopZoom)
				{
					// Zoom is the third XYZ parameter, after left and top.
					PdfNumber pdfNumber = ObjectEnumerations.GetResolvedItem(dck, 4, true) as PdfNumber;
					if (pdfNumber != null)
					{
						return new double?(pdfNumber.Value);
					}
				}
				return default(double?);
			}
			set
			{
				if (!value.HasValue)
				{
					throw new ArgumentNullException(StringLookup.Z(-1718245907));
				}
				PdfDestinationViewType viewType = ViewType;
				if (viewType != PdfDestinationViewType.LeftTopZoom)
				{
					throw ExceptionFactory.hgk(new object[]
					{
						StringLookup.Z(-1718245708),
						StringLookup.Z(-1718246075)
					});
				}
				dck[4] = PdfNumber.Create(value.Value);
			}
		}
		private PdfDestination(PdfArray array)
		{
			dck = array;
			// Ties the array to this wrapper, so FromArray returns this same instance.
			dck.SetOwner(this);
		}
		/// <summary>
		/// Sets view type and the corresponding amount of parameters.
		/// </summary>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="parameters" /> contains 'null'.
		/// </exception>
		/// <exception cref="T:System.ArgumentException">
		/// Number of <paramref name="parameters" /> is invalid for the
		/// <paramref name="viewType" />.
		/// </exception>
		public void SetView(PdfDestinationViewType viewType, params double?[] parameters)
		{
			// Pads so that index 1 exists before the view name is written.
			while (dck.Count < 2)
			{
				dck.Add(PdfBasicObject.Null);
			}
			// Parameter count per view: 0 for Fit and FitB, 1 for FitH, FitV, FitBH and FitBV, 3
			// for XYZ, 4 for FitR. An unlisted value keeps 0 and leaves the name as it was.
			int num = 0;
			switch (viewType)
			{
			case PdfDestinationViewType.FitPage:
				dck[1] = PdfName.Fit;
				break;
			case PdfDestinationViewType.FitPageHorizontal:
				dck[1] = PdfName.FitH;
				num = 1;
				break;
			case PdfDestinationViewType.FitPageVertical:
				dck[1] = PdfName.FitV;
				num = 1;
				break;
			case PdfDestinationViewType.FitRectangle:
				dck[1] = PdfName.FitR;
				num = 4;
				break;
			case PdfDestinationViewType.FitContent:
				dck[1] = PdfName.FitB;
				break;
			case PdfDestinationViewType.FitContentHorizontal:
				dck[1] = PdfName.FitBH;
				num = 1;
				break;
			case PdfDestinationViewType.FitContentVertical:
				dck[1] = PdfName.FitBV;
				num = 1;
				break;
			case PdfDestinationViewType.LeftTopZoom:
				dck[1] = PdfName.XYZ;
				num = 3;
				break;
			}
			if (num != parameters.Length)
			{
				throw new ArgumentException(string.Format(StringLookup.Z(-1718245894), StringLookup.Z(-1718245978), num));
			}
			// Every parameter must have a value; a null entry is rejected.
			if (parameters.Any((double? x) => !x.HasValue))
			{
				throw new ArgumentNullException(StringLookup.Z(-1718245963));
			}
			// Resizes to exactly 2 + num entries. For example, switching from XYZ (5 items) to
			// FitH trims the array to 3.
			while (dck.Count < 2 + num)
			{
				dck.Add(PdfBasicObject.Null);
			}
			while (dck.Count > 2 + num)
			{
				dck.RemoveAt(dck.Count - 1);
			}
			for (int i = 0; i < num; i++)
			{
				dck[i + 2] = PdfNumber.Create(parameters[i].Value);
			}
		}
		/// <summary>
		/// Returns description of the current object.
		/// </summary>
		/// <returns>Description of the current object.</returns>
		public override string ToString()
		{
			// Null parameter entries are left out of the text.
			return string.Format(StringLookup.Z(-1718232418), this.ViewType, string.Join(StringLookup.Z(-1718199544), from x in dck.Skip(2)
			where x != PdfBasicObject.Null
			select x.ToString()));
		}
		internal sealed override PdfBasicCollection GetCollection()
		{
			return dck;
		}
		internal static PdfDestination FromArray(PdfArray array)
		{
			// Returns the wrapper already attached to the array, so one array never gets two
			// destinations.
			return array.GetOrCreate(() => new PdfDestination(array));
		}
		internal static PdfDestination CreateDefault()
		{
			// Defaults to page number 0 shown with Fit, which takes no parameters.
			PdfArray pdfArray = PdfArray.Create();
			pdfArray.Add(PdfInteger.Create(0));
			pdfArray.Add(PdfName.Fit);
			return new PdfDestination(pdfArray);
		}
	}
}
