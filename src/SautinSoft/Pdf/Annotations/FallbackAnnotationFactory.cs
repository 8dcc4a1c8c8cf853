using System.Collections.Generic;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Annotations
{
	/// <summary>
	/// Wraps annotation dictionaries whose Subtype has no dedicated type. The annotation type is
	/// read from Subtype; names that no annotation kind uses give Unknown.
	/// </summary>
	internal static class FallbackAnnotationFactory
	{
		private static readonly Dictionary<PdfName, PdfAnnotationType> annotationTypes = new Dictionary<PdfName, PdfAnnotationType>
		{
			{ PdfName.Popup, PdfAnnotationType.Popup },
			{ PdfName.Movie, PdfAnnotationType.Movie },
			{ PdfName.Screen, PdfAnnotationType.Screen },
			{ PdfName.PrinterMark, PdfAnnotationType.PrinterMark },
			{ PdfName.TrapNet, PdfAnnotationType.TrapNet },
			{ PdfName.Watermark, PdfAnnotationType.Watermark },
			{ PdfName._3D, PdfAnnotationType.ThreeD },
			{ PdfName.Redact, PdfAnnotationType.Redact },
			{ PdfName.Create("Projection"), PdfAnnotationType.Projection },
			{ PdfName.RichMedia, PdfAnnotationType.RichMedia },
		};

		internal static PdfAnnotation FromDictionary(PdfDictionary dictionary)
		{
			return dictionary.GetOrCreate(() => new GenericAnnotation(dictionary));
		}

		/// <summary>
		/// An annotation that exposes only the members common to all annotations.
		/// </summary>
		private sealed class GenericAnnotation : PdfAnnotation
		{
			internal GenericAnnotation(PdfDictionary dictionary) : base(dictionary)
			{
				this.appearance2 = new Hq(this);
			}

			public override PdfAnnotationType AnnotationType
			{
				get
				{
					// A missing Subtype falls back to PdfName.Empty, which is not a key.
					return annotationTypes.TryGetValue(DictionaryChain.GetEntryOrDefault(this.GetDictionary(), PdfName.Subtype, PdfName.Empty), out var type) ? type : PdfAnnotationType.Unknown;
				}
			}
		}
	}
}
