using System.Collections.Generic;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Actions
{
	/// <summary>
	/// Wraps action dictionaries whose S entry names an action kind that has no dedicated type.
	/// The action type is read from S; names that no action kind uses give Unknown.
	/// </summary>
	internal static class FallbackActionFactory
	{
		private static readonly Dictionary<PdfName, PdfActionType> actionTypes = new Dictionary<PdfName, PdfActionType>
		{
			{ PdfName.Thread, PdfActionType.ReadArticle },
			{ PdfName.Sound, PdfActionType.PlaySound },
			{ PdfName.Hide, PdfActionType.ShowHideField },
			{ PdfName.Named, PdfActionType.ExecuteMenuItem },
			{ PdfName.SetOCGState, PdfActionType.SetLayerVisibility },
			{ PdfName.GoTo3DView, PdfActionType.GoTo3DView },
			{ PdfName.Rendition, PdfActionType.MultimediaOperation },
		};

		internal static PdfAction FromDictionary(PdfDictionary dictionary)
		{
			return dictionary.GetOrCreate(() => new GenericAction(dictionary));
		}

		/// <summary>
		/// An action that exposes only its type; the dictionary is kept as it is.
		/// </summary>
		private sealed class GenericAction : PdfAction
		{
			internal GenericAction(PdfDictionary dictionary) : base(dictionary)
			{
			}

			public override PdfActionType ActionType
			{
				get
				{
					// A missing S falls back to PdfName.Empty, which is not a key.
					return actionTypes.TryGetValue(DictionaryChain.GetEntryOrDefault(this.GetDictionary(), PdfName.S, PdfName.Empty), out var type) ? type : PdfActionType.Unknown;
				}
			}
		}
	}
}
