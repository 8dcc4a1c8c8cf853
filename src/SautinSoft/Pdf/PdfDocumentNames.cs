/*
 * Exposes the catalog's Names dictionary through three stores built once per document: embedded
 * file specifications, destinations under Dests, and streams under AP.
 */
using System;
using System.Collections.Generic;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf
{
    public sealed partial class PdfDocumentNames : PdfObject
    {
        private readonly PdfDocument document;
        private readonly PdfEmbeddedFileSpecificationTree C;
        private readonly NameTreeStore<PdfDestination> u;
        private readonly NameTreeStore<PdfStream> y;

        internal PdfDocumentNames(PdfDocument document)
        {
            this.document = document;
            this.C = new PdfEmbeddedFileSpecificationTree(document);
            // A Dests value may be a dictionary whose D entry holds the destination array, or it
            // may be the array itself; writes store the destination's array as an indirect object.
            this.u = new NameTreeStore<PdfDestination>(document, PdfName.Dests, (PdfBasicContainer container) => PdfDestination.FromArray(container is PdfDictionary dictionary ? (PdfArray)DictionaryChain.GetEntryResolved(dictionary, PdfName.D, new PdfBasicObjectType[]
            {
                PdfBasicObjectType.Array
            }) : (PdfArray)container), (PdfDestination destination) => destination.GetCollection().MakeIndirect(true));
            // AP values are read as streams and written back as indirect streams.
            this.y = new NameTreeStore<PdfStream>(document, PdfName.AP, (PdfBasicContainer container) => (PdfStream)container, (PdfStream stream) => stream.ToIndirect(true));
        }

        internal override PdfBasicCollection GetCollection() => (PdfDictionary)DictionaryChain.GetEntryResolved(this.document.GetCatalog(), PdfName.Names, true, new PdfBasicObjectType[]
        {
            PdfBasicObjectType.Dictionary
        });

        internal override PdfBasicCollection GetBasicCollection()
        {
            PdfDictionary names = PdfDictionary.Create();
            // Names is stored directly in the catalog, not made indirect, and replaces any
            // existing entry.
            this.document.GetCatalog()[PdfName.Names] = names;
            return names;
        }

        public PdfTree<PdfString, PdfDestination> Destinations => this.u;

        public PdfEmbeddedFileSpecificationTree EmbeddedFiles => this.C;

        internal NameTreeStore<PdfStream> GetFileStore() => this.y;

        /// <summary>
        /// Returns the same AP store as GetFileStore.
        /// </summary>
        internal NameTreeStore<PdfStream> Z() => this.y;
    }
}
