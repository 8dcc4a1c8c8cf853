using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;

namespace SautinSoft.Pdf.Security
{
    /// <summary>
    /// Represents a PKCS#11 library
    /// </summary>
    /// <remarks>This class represents a PKCS#11 library found on a computer (or a network). It allows to list the present slots, and to initiate a login sequence. It contains the list of 'rights' Tokens associated to the sheet of smart cards and other present PKCS#11 USB.</remarks>
    public sealed class PdfPkcs11Module : IDisposable
    {
        private bool disposed;
        private string libraryPath;
        private IPkcs11Library pkcs11Library;
        private ReadOnlyCollection<PdfPkcs11Token> tokens;

        static PdfPkcs11Module()
        {
            // Pkcs11Interop opens modules through "libdl", which glibc 2.34 and later ship only as
            // libdl.so.2, so that name is tried when the plain one is missing. A resolver that the
            // application has already set for Pkcs11Interop is left in place.
            try
            {
                System.Runtime.InteropServices.NativeLibrary.SetDllImportResolver(typeof(Pkcs11InteropFactories).Assembly, (name, assembly, searchPath) =>
                    name == "libdl" && !System.Runtime.InteropServices.NativeLibrary.TryLoad(name, assembly, searchPath, out _) &&
                    System.Runtime.InteropServices.NativeLibrary.TryLoad("libdl.so.2", out IntPtr handle) ? handle : IntPtr.Zero);
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPkcs11Module"/> class.
        /// </summary>
        /// <param name="libraryPath">The library path.</param>
        /// <param name="performLocking">if set to <c>true</c> uses OS level synchronization.</param>
        public PdfPkcs11Module(string libraryPath, bool performLocking = true)
        {

            // Here we can learn more: http://doc.sitekit.net/cryptoki-2.01-spec.pdf

            var factories = new Pkcs11InteropFactories();

            this.libraryPath = libraryPath;
            // MultiThreaded lets the PKCS#11 library use OS locking for concurrent calls.
            // SingleThreaded is only for use from one thread.
            AppType appType = performLocking ? AppType.MultiThreaded : AppType.SingleThreaded;
            pkcs11Library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, libraryPath, appType);

            List<PdfPkcs11Token> tokens = new List<PdfPkcs11Token>();

            // Only slots holding a token when the module is constructed are listed. A token
            // inserted later needs a new PdfPkcs11Module.
            var slotList = pkcs11Library.GetSlotList(SlotsType.WithTokenPresent);
            foreach (var iSlot in slotList)
            {
                // A slot whose token wrapper cannot be created is left out of Tokens, and the
                // remaining slots are still listed.
                try
                {
                    tokens.Add(new PdfPkcs11Token(iSlot));
                }
                catch { }
            }
            // Tokens is a fixed snapshot; the list cannot be changed through the read-only
            // wrapper.
            this.tokens = new ReadOnlyCollection<PdfPkcs11Token>(tokens);

        }

        /// <summary>
        /// The version number of Cryptoki interface supported by the library.
        /// </summary>
        public string CryptokiVersion => pkcs11Library.GetInfo().CryptokiVersion;

        /// <summary>
        /// The loaded library path.
        /// </summary>
        public string LibraryPath => libraryPath;

        /// <summary>
        /// The library version number.
        /// </summary>
        public string LibraryVersion => pkcs11Library.GetInfo().LibraryVersion;

        /// <summary>
        /// Library description.
        /// </summary>
        public string ModuleDescription => pkcs11Library.GetInfo().LibraryDescription;

        /// <summary>
        /// The Cryptoki library manufacturer.
        /// </summary>
        public string ModuleManufacturerId => pkcs11Library.GetInfo().ManufacturerId;

        /// <summary>
        /// Gets a collection of slots found in the module
        /// </summary>
        /// <value>Collection of the slots found in the module.</value>
        public IList<PdfPkcs11Token> Tokens => tokens;

        /// <summary>
        /// Finalizes an instance of the <see cref="PdfPkcs11Module"/> class.
        /// </summary>
        ~PdfPkcs11Module()
        {
            Dispose(false);
        }

        /// <summary>
        /// Both Dispose and the finalizer run the same cleanup. The disposed flag makes any later
        /// call do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (pkcs11Library != null)
                {
                    // Token sessions belong to the loaded library, so they are closed before the
                    // library is unloaded.
                    if (tokens != null)
                    {
                        foreach (PdfPkcs11Token token in Tokens)
                        {
                            token.CloseSession();
                        }
                    }

                    pkcs11Library.Dispose();
                    pkcs11Library = null;
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Explicit implementation; public callers release the module through Close.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(true);
            // After an explicit release the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the PKCS#11 library and releases all used sources.
        /// </summary>
        public void Close()
        {
            ((IDisposable)this).Dispose();
        }

        /// <summary>
        /// Returns a System.String that represents the current PdfPkcs11Module.
        /// </summary>
        /// <returns>A System.String that represents the current PdfPkcs11Module.</returns>
        public override string ToString()
        {
            return libraryPath;
        }
    }
}
