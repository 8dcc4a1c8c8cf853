using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;

namespace SautinSoft.Pdf.Security
{
    /// <summary>
    /// Represents a PKCS#11 token
    /// </summary>
    /// <remarks>This class represents a PKCS#11 token belonging to a PKCS#11 module (library). It allows to open a session on the token. It contains the list of Tokens associated to the sheet of smart cards and other USB PKCS#11.</remarks>
    public sealed class PdfPkcs11Token
    {
        private ISlot iSlot;
        /// <summary>
        /// Opened lazily as a read-only session. It is shared by every PdfPkcs11DigitalId created
        /// from this token.
        /// </summary>
        private ISession iSession;
        private ReadOnlyCollection<PdfPkcs11DigitalId> digitalIds;

        internal PdfPkcs11Token(ISlot iSlot)
        {
            this.iSlot = iSlot;
        }

        /// <summary>
        /// Gets a collection of digital identities for the token.
        /// </summary>
        public IList<PdfPkcs11DigitalId> DigitalIds
        {
            get
            {
                // The ids are read only once. A later login does not refresh the list.
                if (digitalIds == null)
                {
                    Initialize();
                }

                return digitalIds;
            }
        }

        /// <summary>
        /// The model of the slot.
        /// </summary>
        public string Model => iSlot.GetTokenInfo().Model;

        /// <summary>
        /// The manufacturer of the slot
        /// </summary>
        public string ModuleManufacturerId => iSlot.GetTokenInfo().ManufacturerId;

        /// <summary>
        /// The serial number of the token.
        /// </summary>
        public string SerialNumber => iSlot.GetTokenInfo().SerialNumber;

        /// <summary>
        /// The token label of the slot
        /// </summary>
        public string TokenLabel => iSlot.GetTokenInfo().Label;

        /// <summary>
        /// Logs to the token and authenticates the user.
        /// </summary>
        /// <param name="pin">The pin.</param>
        public void Login(string pin)
        {
            OpenSessionIfClosed();

            // If the session could not be opened, Login does nothing. CKS_RO_USER_FUNCTIONS means
            // a read-only session already logged in as user, so logging in again is skipped.
            if ((null != iSession) && (CKS.CKS_RO_USER_FUNCTIONS != iSession.GetSessionInfo().State))
            {
                iSession.Login(CKU.CKU_USER, pin);  
            }
        }

        /// <summary>
        /// Logs out the user from the token.
        /// </summary>
        public void Logout()
        {
            if (null != iSession)
            {
                iSession.Logout();
            }
        }

        private void Initialize()
        {
            var ids = new List<PdfPkcs11DigitalId>();
            // The wrapper is stored before any work, so even when no session opens or no
            // certificate is found, the empty list is cached. Adding to ids later shows through
            // the wrapper.
            digitalIds = new ReadOnlyCollection<PdfPkcs11DigitalId>(ids);

            OpenSessionIfClosed();

            if (null == iSession)
                return;

            var objectAttributes = new List<IObjectAttribute>();
            // Under PKCS#11, private objects are visible only after login. Which certificates are
            // found can therefore depend on calling Login before DigitalIds is first read.
            objectAttributes.Add(iSession.Factories.ObjectAttributeFactory.Create(CKA.CKA_CLASS, CKO.CKO_CERTIFICATE));
            var iObjectHandles = iSession.FindAllObjects(objectAttributes);

            var attList = new List<CKA>
            {
                CKA.CKA_VALUE
            };

            var attList1 = new List<CKA>
            {
                CKA.CKA_ID
            };

            foreach (var iObjectHandle in iObjectHandles)
            {
                // A certificate that fails to parse, or whose attributes cannot be read, is
                // skipped.
                try
                {
                    var certificate = new PdfCertificate(new MemoryStream(iSession.GetAttributeValue(iObjectHandle, attList)[0].GetValueAsByteArray()));
                    var id = iSession.GetAttributeValue(iObjectHandle, attList1)[0].GetValueAsByteArray();
                    // An empty CKA_ID is skipped because signing finds the private key only by
                    // matching CKA_ID.
                    if (id.Length == 0)
                        continue;
                    ids.Add(new PdfPkcs11DigitalId(iSession, certificate, id));
                }
                catch { }
            }
        }

        private void OpenSessionIfClosed()
        {
            try
            {
                if (null == iSession)
                {
                    // If opening fails, iSession stays null, and callers check for that.
                    iSession = iSlot.OpenSession(SessionType.ReadOnly);
                }
            }
            catch {}
        }

        internal void CloseSession()
        {
            if (null != iSession)
            {
                iSession.CloseSession();
                // Reset to null so the next OpenSessionIfClosed opens a fresh session.
                iSession = null;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // The text reads "Label: logged in" or "Label: not logged in".
            return $"{TokenLabel}:{(iSession != null && iSession.GetSessionInfo().State == CKS.CKS_RO_USER_FUNCTIONS ? "" : " not")} logged in";
        }
    }
}
