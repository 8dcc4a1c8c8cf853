/*
 * Wraps a PDF action dictionary whose S entry is GoTo and exposes its D entry. D is read as either
 * an explicit destination array or a destination name. Destination and DestinationName both write
 * that one D entry, so setting either replaces the other. New instances come from Create, and
 * existing dictionaries are wrapped through FromDictionary.
 */
using System;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Actions
{
    public sealed class PdfGoToPageViewAction : PdfAction
    {
        private PdfGoToPageViewAction(PdfDictionary dictionary)
            : base(dictionary)
        {
        }

        public override PdfActionType ActionType => PdfActionType.GoToPageView;

        /// <summary>
        /// Gets a destination for the subsequent view operations.
        /// </summary>
        public PdfDestination Destination
        {
            get
            {
                // The getter accepts any resolved type; when D holds a name or string instead of
                // an array, it returns null rather than throwing.
                var array = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.D, true,
                    Array.Empty<PdfBasicObjectType>()) as PdfArray;

                if (array == null)
                {
                    return null;
                }

                return PdfDestination.FromArray(array);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                // The destination's array is stored through MakeIndirect(false), unlike the
                // actions themselves, which the collection links with MakeIndirect(true).
                PdfObjectExtensions.GetDictionary(this)[PdfName.D] = value.GetCollection().MakeIndirect(false);
            }
        }

        /// <summary>
        /// Gets or sets the name of destination in the destination name tree.
        /// </summary>
        public string DestinationName
        {
            get
            {
                // D may be a PDF string or a PDF name; the two are read differently, and anything
                // else, such as an array, yields null.
                var obj = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.D, true,
                    Array.Empty<PdfBasicObjectType>());

                if (obj is PdfString str)
                {
                    return str.ToString();
                }
                else
                {
                    return (obj as PdfName)?.ToText();
                }
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                // A name is always written back as a PDF string, even when the original D was a
                // PDF name.
                PdfObjectExtensions.GetDictionary(this)[PdfName.D] = PdfString.Create(value);
            }
        }

        /// <summary>
        /// Sets the <see cref="Destination"/> to specified values.
        /// </summary>
        /// <param name="page">The destination page.</param>
        /// <param name="viewType">The view type.</param>
        /// <param name="parameters">The view parameters.</param>
        /// <returns>The created destination.</returns>
        public PdfDestination SetDestination(
            PdfPage page, PdfDestinationViewType viewType, params double?[] parameters)
        {
            // The destination is fully configured before it is assigned, so Destination stores the
            // page and view that were already set.
            var destination = PdfDestination.CreateDefault();

            destination.Page = page;
            destination.SetView(viewType, parameters);

            Destination = destination;

            return destination;
        }

        internal static PdfGoToPageViewAction FromDictionary(PdfDictionary dictionary)
        {
            // Each action type creates its wrapper through PdfObjectExtensions.GetOrCreate with a
            // factory that wraps the given dictionary.
            return PdfObjectExtensions.GetOrCreate(dictionary, () => new PdfGoToPageViewAction(dictionary));
        }

        internal static PdfGoToPageViewAction Create()
        {
            var dictionary = PdfDictionary.Create();
            dictionary[PdfName.S] = PdfName.GoTo;

            return FromDictionary(dictionary);
        }
    }
}
