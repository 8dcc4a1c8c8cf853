/*
 * Exposes the three lists kept in a PDF document security store (certificates, certificate
 * revocation lists and OCSP responses) as typed collections over the PdfArray entries Certs, CRLs
 * and OCSPs of the security dictionary. Each collection reaches that dictionary through the owning
 * store's GetSecurityDictionary, passing create=false for reads and create=true for writes, so
 * reading an empty store never adds objects to the document. Items are not cached: every read
 * resolves the array entry to a stream, decodes it and builds a new wrapper from the bytes. Every
 * add or insert stores the item's raw data in a new FlateDecode stream added as an indirect
 * object. Removing the last item prunes the empty array and, if nothing else is left, the DSS
 * entry of the catalog.
 */
using SautinSoft.Pdf.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using SautinSoft.Pdf.Filters;

namespace SautinSoft.Pdf.Security
{
    public sealed partial class PdfDocumentSecurityStore : PdfObject
    {
        /// <summary>
        /// Collection of certificates stored as streams in the Certs array; the CRL and OCSP
        /// collections below follow the same pattern.
        /// </summary>
        private sealed class CertificateCollection : PdfCollection<PdfCertificate>
        {
            /// <summary>
            /// Owning store; supplies the security dictionary and, through its document field, the
            /// catalog that RemoveItemAt may prune.
            /// </summary>
            private readonly PdfDocumentSecurityStore store;

            public CertificateCollection(PdfDocumentSecurityStore store)
            {
                this.store = store;
            }

            /// <summary>
            /// Read-side view: yields null rather than creating the Certs array or the security
            /// dictionary when they are absent.
            /// </summary>
            internal override PdfBasicCollection GetCollection()
                => this.GetCertificatesArray(false);

            /// <summary>
            /// Write-side view: creates the security dictionary and the Certs array on demand, so
            /// the base class gets a non-null array to modify.
            /// </summary>
            internal override PdfBasicCollection GetBasicCollection()
                => this.GetCertificatesArray(true);

            /// <summary>
            /// An absent array counts as zero items, so a document without a security store reports
            /// an empty collection instead of failing.
            /// </summary>
            private protected override int GetCount()
            {
                if (GetCollection() == null)
                    return 0;
                return GetCollection().Count;
            }

            /// <summary>
            /// An absent array is treated as writable, because the first add will create it.
            /// </summary>
            private protected override bool IsReadOnlyCore()
                => GetCollection() != null && GetCollection().IsReadOnly;

            /// <summary>
            /// Shared lookup for both views; with create=false it returns null when the dictionary
            /// or the Certs array is missing, and with create=true it builds whichever one is
            /// missing.
            /// </summary>
            private PdfArray GetCertificatesArray(bool create)
            {
                PdfDictionary dictionary = store.GetSecurityDictionary(create);
                if (dictionary == null)
                    return null;
                // The entry is resolved, so an indirect reference to an array is followed; the
                // as-cast turns any other result into null.
                var array = DictionaryChain.GetEntryResolved(dictionary, PdfName.Certs, true, PdfBasicObjectType.Array) as PdfArray;
                if (array == null)
                {
                    if (!create)
                        return null;
                    // A new array is stored as a direct value inside the dictionary, not as an
                    // indirect object.
                    array = PdfArray.Create();
                    dictionary[PdfName.Certs] = array;
                }
                return array;
            }

            private protected override IEnumerable<PdfCertificate> EnumerateItems()
            {
                // The iterator is a local function, so no work happens until the caller starts
                // enumerating.
                return Iterate();
                IEnumerable<PdfCertificate> Iterate()
                {
                    // A null array means nothing is stored, so the enumeration ends without
                    // yielding anything.
                    var array = PdfObjectExtensions.GetArray(this);
                    if (array == null)
                        yield break;
                    // The version and the count are both captured so that a change made while
                    // enumerating is detected on the next step, whether it comes through this
                    // collection or directly on the array.
                    var startVersion = version;
                    int count = array.Count;
                    for (int i = 0; i < count; i++)
                    {
                        // Example: with three certificates, removing one after the first yield
                        // drops array.Count to 2, so the second step throws CollectionModified
                        // instead of reading a shifted index.
                        if (startVersion != version || count != array.Count)
                            throw ExceptionFactory.CollectionModified();
                        // Each element is resolved to a stream and opened in decoded form, so the
                        // FlateDecode compression used when writing is undone before parsing. The
                        // stream is disposed only when the caller asks for the next item or ends
                        // the enumeration.
                        using (Stream stream = ((PdfStream)ObjectEnumerations.GetResolvedItem(array, i, PdfBasicObjectType.Stream)).Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
                            yield return new PdfCertificate(stream);
                    }
                }
            }

            /// <summary>
            /// Builds a new certificate from the stream at the index on every call, so repeated
            /// calls return separate objects.
            /// </summary>
            private protected override PdfCertificate GetItem(int index)
            {
                PdfArray array = PdfObjectExtensions.GetArray(this);
                // With no Certs array, every index is out of range, and the same exception type is
                // thrown as for an index outside a non-empty array.
                if (array == null)
                    throw new ArgumentOutOfRangeException(StringLookup.GetString(-1718462163));
                using (Stream stream = ((PdfStream)ObjectEnumerations.GetResolvedItem(array, index, PdfBasicObjectType.Stream)).Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
                    return new PdfCertificate(stream);
            }

            private protected override void AddItem(PdfCertificate item)
            {
                // Passing true creates the security dictionary and array when missing, so adding
                // to a document without a security store sets one up.
                var array = this.GetCertificatesArray(true);
                {
                    var pdfStream = PdfStream.Create();
                    // The FlateDecode filter is registered before data is written, so the stream's
                    // stored form is compressed while the bytes below are written in decoded form.
                    pdfStream.Filters.AddFilter(PdfFilterType.FlateDecode);
                    using (Stream stream = pdfStream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
                    {
                        byte[] data = item.GetRawData();
                        stream.Write(data, 0, data.Length);
                    }
                    // The stream becomes an indirect object and the array holds a reference to it,
                    // matching the way elements are resolved when read.
                    array.Add(pdfStream.ToIndirect(true));
                }
            }

            private protected override void InsertItem(int index, PdfCertificate item)
            {
                // Same stream construction as AddItem, with the element placed at the given
                // position so later elements shift up by one.
                var array = this.GetCertificatesArray(true);
                {
                    var pdfStream = PdfStream.Create();
                    pdfStream.Filters.AddFilter(PdfFilterType.FlateDecode);
                    using (Stream stream = pdfStream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
                    {
                        byte[] data = item.GetRawData();
                        stream.Write(data, 0, data.Length);
                    }
                    array.Insert(index, pdfStream.ToIndirect(true));
                }
            }

            private protected override void RemoveItemAt(int index)
            {
                // Removal never creates structures: a missing array means the index cannot exist.
                var array = PdfObjectExtensions.GetArray(this);
                if (array == null)
                    throw new ArgumentOutOfRangeException(StringLookup.GetString(-1718462150));
                array.RemoveAt(index);
                // Example: a security dictionary holding only Certs with one element; RemoveAt(0)
                // empties the array, the Certs key is removed, the dictionary becomes empty and
                // the DSS entry is dropped from the catalog. If CRLs or other keys remain, only
                // Certs is removed.
                if (array.Count == 0)
                {
                    // The dictionary is fetched again without creation; if it cannot be found, the
                    // empty array is left as it is.
                    var dictionary = store.GetSecurityDictionary(false);
                    if (dictionary == null)
                        return;
                    dictionary.Remove(PdfName.Certs);
                    if (dictionary.Count == 0)
                        store.document.GetCatalog().Remove(PdfName.DSS);
                }
            }
        }

        /// <summary>
        /// Collection of certificate revocation lists stored as streams in the CRLs array, with the
        /// same lazy-creation and pruning rules as the certificate collection.
        /// </summary>
        private sealed class RevocationListCollection : PdfCollection<PdfCertificateRevocationList>
        {
            private readonly PdfDocumentSecurityStore store;

            public RevocationListCollection(PdfDocumentSecurityStore store)
            {
                this.store = store;
            }

            /// <summary>
            /// Read-side view over CRLs; null when the dictionary or array is absent.
            /// </summary>
            internal override PdfBasicCollection GetCollection()
                => this.GetRevocationListArray(false);

            internal override PdfBasicCollection GetBasicCollection()
                => this.GetRevocationListArray(true);

            private protected override int GetCount()
            {
                if (GetCollection() == null)
                    return 0;
                return GetCollection().Count;
            }

            private protected override bool IsReadOnlyCore()
                => GetCollection() != null && GetCollection().IsReadOnly;

            /// <summary>
            /// Same lookup as GetCertificatesArray, keyed on CRLs.
            /// </summary>
            private PdfArray GetRevocationListArray(bool create)
            {
                PdfDictionary dictionary = store.GetSecurityDictionary(create);
                if (dictionary == null)
                    return null;
                var array = DictionaryChain.GetEntryResolved(dictionary, PdfName.CRLs, true, PdfBasicObjectType.Array) as PdfArray;
                if (array == null)
                {
                    if (!create)
                        return null;
                    array = PdfArray.Create();
                    dictionary[PdfName.CRLs] = array;
                }
                return array;
            }

            /// <summary>
            /// Enumeration is deferred and checks the version and count before each element, as for
            /// certificates.
            /// </summary>
            private protected override IEnumerable<PdfCertificateRevocationList> EnumerateItems()
            {
                return Iterate();
                IEnumerable<PdfCertificateRevocationList> Iterate()
                {
                    var array = PdfObjectExtensions.GetArray(this);
                    if (array == null)
                        yield break;
                    var startVersion = version;
                    int count = array.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (startVersion != version || count != array.Count)
                            throw ExceptionFactory.CollectionModified();
                        using (Stream stream = ((PdfStream)ObjectEnumerations.GetResolvedItem(array, i, PdfBasicObjectType.Stream)).Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
                        {
                            // Unlike certificates, a CRL is built from a byte array, so the
                            // decoded stream is first copied into a buffer sized by the stream's
                            // Length.
                            var data = new byte[stream.Length];
                            stream.Read(data, 0, data.Length);
                            yield return new PdfCertificateRevocationList(data);
                        }
                    }
                }
            }

            /// <summary>
            /// Returns a new CRL object each call, built from the decoded stream bytes at the
            /// index.
            /// </summary>
            private protected override PdfCertificateRevocationList GetItem(int index)
            {
                var array = PdfObjectExtensions.GetArray(this);
                // No CRLs array means no valid index.
                if (array == null)
                    throw new ArgumentOutOfRangeException(StringLookup.GetString(-1718462181));
                using (var stream = ((PdfStream)ObjectEnumerations.GetResolvedItem(array, index, PdfBasicObjectType.Stream)).Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
                {
                    var data = new byte[stream.Length];
                    stream.Read(data, 0, data.Length);
                    return new PdfCertificateRevocationList(data);
                }
            }

            private protected override void AddItem(PdfCertificateRevocationList item)
            {
                // Creates the security dictionary and CRLs array on demand, then stores the raw
                // CRL bytes in a new FlateDecode stream referenced indirectly.
                var array = this.GetRevocationListArray(true);
                {
                    var pdfStream = PdfStream.Create();
                    pdfStream.Filters.AddFilter(PdfFilterType.FlateDecode);
                    using (Stream stream = pdfStream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
                    {
                        byte[] data = item.GetRawData();
                        stream.Write(data, 0, data.Length);
                    }
                    array.Add(pdfStream.ToIndirect(true));
                }
            }

            private protected override void InsertItem(int index, PdfCertificateRevocationList item)
            {
                // Insert variant of AddItem; elements at or after the index shift up.
                var array = this.GetRevocationListArray(true);
                {
                    var pdfStream = PdfStream.Create();
                    pdfStream.Filters.AddFilter(PdfFilterType.FlateDecode);
                    using (Stream stream = pdfStream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
                    {
                        byte[] data = item.GetRawData();
                        stream.Write(data, 0, data.Length);
                    }
                    array.Insert(index, pdfStream.ToIndirect(true));
                }
            }

            /// <summary>
            /// Removes the element and prunes the CRLs key when it empties, then the DSS catalog
            /// entry when the dictionary is empty too.
            /// </summary>
            private protected override void RemoveItemAt(int index)
            {
                var array = PdfObjectExtensions.GetArray(this);
                if (array == null)
                    throw new ArgumentOutOfRangeException(StringLookup.GetString(-1718462176));
                array.RemoveAt(index);
                if (array.Count == 0)
                {
                    var dictionary = store.GetSecurityDictionary(false);
                    if (dictionary == null)
                        return;
                    dictionary.Remove(PdfName.CRLs);
                    if (dictionary.Count == 0)
                        store.document.GetCatalog().Remove(PdfName.DSS);
                }
            }
        }

        /// <summary>
        /// Collection of OCSP responses stored as streams in the OCSPs array, following the same
        /// pattern as the other two collections.
        /// </summary>
        private sealed class OcspResponseCollection : PdfCollection<PdfOnlineCertificateStatusProtocolResponse>
        {
            private readonly PdfDocumentSecurityStore store;

            public OcspResponseCollection(PdfDocumentSecurityStore store)
            {
                this.store = store;
            }

            /// <summary>
            /// Read-side view over OCSPs; null when absent, so reads never add objects to the
            /// document.
            /// </summary>
            internal override PdfBasicCollection GetCollection()
                => this.GetOcspResponseArray(false);

            internal override PdfBasicCollection GetBasicCollection()
                => this.GetOcspResponseArray(true);

            private protected override int GetCount()
            {
                if (GetCollection() == null)
                    return 0;
                return GetCollection().Count;
            }

            private protected override bool IsReadOnlyCore()
                => GetCollection() != null && GetCollection().IsReadOnly;

            /// <summary>
            /// Same lookup as the other two collections, keyed on OCSPs.
            /// </summary>
            private PdfArray GetOcspResponseArray(bool create)
            {
                PdfDictionary dictionary = store.GetSecurityDictionary(create);
                if (dictionary == null)
                    return null;
                var array = DictionaryChain.GetEntryResolved(dictionary, PdfName.OCSPs, true, PdfBasicObjectType.Array) as PdfArray;
                if (array == null)
                {
                    if (!create)
                        return null;
                    array = PdfArray.Create();
                    dictionary[PdfName.OCSPs] = array;
                }
                return array;
            }

            /// <summary>
            /// Deferred enumeration with the same modification check; each response is parsed from
            /// its decoded bytes.
            /// </summary>
            private protected override IEnumerable<PdfOnlineCertificateStatusProtocolResponse> EnumerateItems()
            {
                return Iterate();
                IEnumerable<PdfOnlineCertificateStatusProtocolResponse> Iterate()
                {
                    var array = PdfObjectExtensions.GetArray(this);
                    if (array == null)
                        yield break;
                    var startVersion = version;
                    int count = array.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (startVersion != version || count != array.Count)
                            throw ExceptionFactory.CollectionModified();
                        using (Stream stream = ((PdfStream)ObjectEnumerations.GetResolvedItem(array, i, PdfBasicObjectType.Stream)).Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
                        {
                            // The response constructor takes a byte array, so the whole decoded
                            // stream is read into a buffer of its reported Length first.
                            var data = new byte[stream.Length];
                            stream.Read(data, 0, data.Length);
                            yield return new PdfOnlineCertificateStatusProtocolResponse(data);
                        }
                    }
                }
            }

            /// <summary>
            /// Returns a new response object each call, built from the decoded stream at the index.
            /// </summary>
            private protected override PdfOnlineCertificateStatusProtocolResponse GetItem(int index)
            {
                PdfArray array = PdfObjectExtensions.GetArray(this);
                if (array == null)
                    throw new ArgumentOutOfRangeException(StringLookup.GetString(-1718462009));
                using (Stream stream = ((PdfStream)ObjectEnumerations.GetResolvedItem(array, index, PdfBasicObjectType.Stream)).Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
                {
                    var data = new byte[stream.Length];
                    stream.Read(data, 0, data.Length);
                    return new PdfOnlineCertificateStatusProtocolResponse(data);
                }
            }

            private protected override void AddItem(PdfOnlineCertificateStatusProtocolResponse item)
            {
                // Creates the dictionary and OCSPs array on demand before storing the response's
                // raw bytes in a new indirect FlateDecode stream.
                var array = this.GetOcspResponseArray(true);
                {
                    var pdfStream = PdfStream.Create();
                    pdfStream.Filters.AddFilter(PdfFilterType.FlateDecode);
                    using (Stream stream = pdfStream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
                    {
                        byte[] data = item.GetRawData();
                        stream.Write(data, 0, data.Length);
                    }
                    array.Add(pdfStream.ToIndirect(true));
                }
            }

            private protected override void InsertItem(int index, PdfOnlineCertificateStatusProtocolResponse item)
            {
                // Insert variant of AddItem for responses; later elements shift up.
                var array = this.GetOcspResponseArray(true);
                {
                    var pdfStream = PdfStream.Create();
                    pdfStream.Filters.AddFilter(PdfFilterType.FlateDecode);
                    using (Stream stream = pdfStream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
                    {
                        byte[] data = item.GetRawData();
                        stream.Write(data, 0, data.Length);
                    }
                    array.Insert(index, pdfStream.ToIndirect(true));
                }
            }

            /// <summary>
            /// Removing the last response drops the OCSPs key, then the DSS entry if the security
            /// dictionary has no entries left.
            /// </summary>
            private protected override void RemoveItemAt(int index)
            {
                var array = PdfObjectExtensions.GetArray(this);
                if (array == null)
                    throw new ArgumentOutOfRangeException(StringLookup.GetString(-1718462004));
                array.RemoveAt(index);
                if (array.Count == 0)
                {
                    var dictionary = store.GetSecurityDictionary(false);
                    if (dictionary == null)
                        return;
                    dictionary.Remove(PdfName.OCSPs);
                    if (dictionary.Count == 0)
                        store.document.GetCatalog().Remove(PdfName.DSS);
                }
            }
        }
    }
}
