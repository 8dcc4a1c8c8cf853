/*
 * Reads and writes the standard password-based PDF encryption dictionary, and turns passwords into
 * the keys used for each object's data. Create maps a loaded dictionary's R, CF/StdCF and CFM
 * entries to one of four nested handlers: RC4 40-bit, RC4 of up to 128 bits, AES-128 or AES-256.
 * CreateWithLevel followed by InitializeHandler instead builds a new dictionary from the public
 * settings. A loaded file stays unauthenticated until SetObjectIdentifier calls Reset, which
 * raises the loading-encrypted event and then tries the load-options password through
 * TryAuthenticate and the handler's CheckPassword. For each object, SetObjectIdentifier must run
 * before Encrypt or Decrypt, because the handler keeps the per-object key as shared state between
 * those calls.
 */
using System;
using System.IO;
using System.Linq;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Text;

namespace SautinSoft.Pdf.Security
{
    /// <summary>
    /// PDF password encryption parameters.
    /// </summary>
    public sealed class PdfPasswordEncryption : PdfEncryption
    {
        // Fields
        private PdfPasswordEncryption.EncryptionHandlerBase handler;
        /// <summary>
        /// Bytes mixed into every MD5 key derivation of the RC4 and AES-128 handlers. Create or
        /// InitializeHandler sets it before any key is derived; the AES-256 handler never reads it.
        /// </summary>
        private byte[] documentId;
        /// <summary>
        /// False after Create until a password check succeeds. InitializeHandler sets it to true
        /// because writing the dictionary derives the keys itself. Reset and SetObjectIdentifier
        /// read it to skip authentication.
        /// </summary>
        private bool isAuthenticated;
        /// <summary>
        /// Set only by Create. Reset uses its event and Password only while isAuthenticated is
        /// false, so an instance from CreateWithLevel depends on InitializeHandler running first.
        /// </summary>
        private PdfLoadOptions loadOptions;
        /// <summary>
        /// Null means no password was given. The getter maps null to an empty string, and
        /// PadPassword and the AES-256 writer treat empty the same as null.
        /// </summary>
        private string documentOpenPassword;

        // encryption setting
        private PdfEncryptionLevel encryptionLevel = PdfEncryptionLevel.AES_128;
        /// <summary>
        /// Default flags for new encryption. Create replaces them with the P entry of a loaded
        /// dictionary after clearing its two lowest bits.
        /// </summary>
        private PdfUserAccessPermissions permissions = PdfUserAccessPermissions.ChangeContent |
                                              PdfUserAccessPermissions.CommentAndFillForm |
                                              PdfUserAccessPermissions.CopyContent |
                                              PdfUserAccessPermissions.CopyContentForAccessibility |
                                              PdfUserAccessPermissions.FillForm |
                                              PdfUserAccessPermissions.PrintHighResolution;
        /// <summary>
        /// The RC4-128 writer keeps the R3/V2 layout only for exactly EncryptAll. Any other
        /// combination makes it write R4/V4 with crypt filters.
        /// </summary>
        private PdfEncryptionOptions options = PdfEncryptionOptions.EncryptAll;
        /// <summary>
        /// Kept separate from documentOpenPassword so that a null value can fall back to the open
        /// password in the getter.
        /// </summary>
        private string permissionsPassword;


        // Constructors
        private PdfPasswordEncryption(PdfDictionary dictionary) : base(dictionary)
        {
        }

        // Properties
        /// <summary>
        /// Gets or sets a password that opens a PDF file for viewing.
        /// </summary>
        /// <remarks>
        /// Gets an empty string if no document open password is set.
        /// </remarks>
        /// <exception cref="InvalidOperationException">Thrown when the encryption is read-only.</exception>
        public string DocumentOpenPassword
        {
            get => this.documentOpenPassword ?? string.Empty;
            set
            {
                // Each setter checks the owning collection's read-only state first, so no setting
                // changes once the encryption is locked.
                if (this.GetCollection().IsReadOnly)
                    throw ExceptionFactory.hgt();

                this.documentOpenPassword = value;
            }
        }

        /// <summary>
        /// Gets or sets an encryption level.
        /// </summary>
        public PdfEncryptionLevel EncryptionLevel
        {
            get => this.encryptionLevel;
            set
            {
                if (this.GetCollection().IsReadOnly)
                    throw ExceptionFactory.hgt();

                // Only these four levels pass. An RC4 level with another key length, such as the
                // 56-bit one Create builds for an R3 file, can sit in the field but cannot be
                // assigned here.
                if (!value.Equals(PdfEncryptionLevel.RC4_40) && !value.Equals(PdfEncryptionLevel.RC4_128) &&
                    !value.Equals(PdfEncryptionLevel.AES_128) && !value.Equals(PdfEncryptionLevel.AES_256))
                {
                    throw ExceptionFactory.hgk(new object[] { "Unsupported encryption level.", nameof(PdfEncryptionLevel.RC4_40),
                        nameof(PdfEncryptionLevel.RC4_128), nameof(PdfEncryptionLevel.AES_128),
                        nameof(PdfEncryptionLevel.AES_256) });
                }
                // InitializeHandler reads this value later to choose the handler, so changing it
                // after initialization has no effect on an existing handler.
                this.encryptionLevel = value;
            }
        }

        /// <summary>
        /// Gets or sets an access permissions from password entered by a user.
        /// </summary>
        public PdfUserAccessPermissions Permissions
        {
            get => this.permissions;
            set
            {
                if (this.GetCollection().IsReadOnly)
                    throw ExceptionFactory.hgt();

                this.permissions = value;
            }
        }

        /// <summary>
        /// Gets or sets the encryption options.
        /// </summary>
        public PdfEncryptionOptions Options
        {
            get => this.options;
            set
            {
                if (this.GetCollection().IsReadOnly)
                    throw ExceptionFactory.hgt();

                this.options = value;
            }
        }

        /// <summary>
        /// Gets or sets a permissions password.
        /// </summary>
        /// <remarks>
        /// Gets a <see cref="PdfPasswordEncryption.DocumentOpenPassword">document open password</see> if no permissions password is set.
        /// </remarks>
        /// <exception cref="InvalidOperationException">Thrown when the encryption is read-only.</exception>
        public string PermissionsPassword
        {
            // Example: if only DocumentOpenPassword is "abc", this returns "abc", so the writers
            // build O from the same password as U.
            get => this.permissionsPassword ?? this.DocumentOpenPassword;
            set
            {
                if (this.GetCollection().IsReadOnly)
                    throw ExceptionFactory.hgt();

                this.permissionsPassword = value;
            }
        }

        /// <summary>
        /// Any nonzero handler result authenticates. Bit 1 (the owner password matched) stores the
        /// password as PermissionsPassword and bit 2 (the user password) as DocumentOpenPassword,
        /// and 0 leaves both untouched.
        /// </summary>
        internal bool TryAuthenticate(string password)
        {
            int result = this.handler.CheckPassword(password);
            if ((result & 1) != 0)
                this.permissionsPassword = password;
            if ((result & 2) != 0)
                this.documentOpenPassword = password;
            // A failed check also clears an earlier authentication. On a 0 result every handler
            // has already set its own key to null.
            this.isAuthenticated = result != 0;

            return this.isAuthenticated;
        }

        internal override void Reset()
        {
            // Already authenticated, either by a password check or by InitializeHandler, so the
            // keys are in place.
            if (this.isAuthenticated)
                return;

            // Event handlers receive this instance and may authenticate it. The second check skips
            // the load-options fallback when they have done so.
            this.loadOptions.RaiseLoadingEncrypted(new PdfLoadingEncryptedEventArgs(this));
            if (this.isAuthenticated)
                return;

            // Last attempt. A null Password is padded like an empty one by the RC4 handlers and
            // read as zero bytes by the AES-256 handler.
            if (!this.TryAuthenticate(this.loadOptions.Password))
                throw new InvalidPdfPasswordException();
        }
        internal override void SetObjectIdentifier(PdfIndirectObjectIdentifier id)
        {
            // Authentication is deferred until the first object needs a key, so a wrong password
            // surfaces here as the InvalidPdfPasswordException thrown by Reset.
            if (!this.isAuthenticated)
                this.Reset();
            // The RC4 and AES-128 handlers store the result in ObjectKey, which the next data call
            // uses. The AES-256 handler ignores the identifier because it uses one file key.
            this.handler.PrepareObjectKey(id);
        }
        internal override byte[] Decrypt(byte[] data) =>
            this.handler.EncryptData(data);
        internal override byte[] Encrypt(byte[] data) =>
            this.handler.DecryptData(data);

        /// <summary>
        /// Builds the handler for the current EncryptionLevel and writes O, U and the other entries
        /// into this dictionary. Afterwards the instance holds a fresh file key and counts as
        /// authenticated.
        /// </summary>
        internal void InitializeHandler(byte[] documentId)
        {
            // The Z(false) call below is paired with Z(true) in the finally block, so it is undone
            // even when a handler throws while writing.
            try
            {
                ((PdfBasicContainer)this.GetDictionary()).Z(false);
                this.documentId = documentId;
                // RC4_128, and any other RC4 length held in the field, fall through to the last
                // branch. Rc4128Handler sizes its key as KeyLength / 8 bytes.
                if (this.EncryptionLevel.Equals(PdfEncryptionLevel.RC4_40))
                    this.handler = new Rc4Handler(this);
                else if (this.EncryptionLevel.Equals(PdfEncryptionLevel.AES_128))
                    this.handler = new Aes128Handler(this);
                else if (this.EncryptionLevel.Equals(PdfEncryptionLevel.AES_256))
                    this.handler = new Aes256Handler(this, false);
                else
                    this.handler = new Rc4128Handler(this);
                // Writing sets the handler's file key, which is why isAuthenticated can be set
                // here without a password check.
                this.handler.WriteDictionary();
                this.isAuthenticated = true;
            }
            finally
            {
                ((PdfBasicContainer)this.GetDictionary()).Z(true);
            }
        }

        /// <summary>
        /// Makes an empty indirect dictionary for a new document. The documentId and handler come
        /// later from InitializeHandler, and loadOptions stays unset.
        /// </summary>
        internal static PdfPasswordEncryption CreateWithLevel(PdfEncryptionLevel level)
        {
            PdfDictionary dictionary = PdfDictionary.Create();
            dictionary.MakeIndirect(true);
            return new PdfPasswordEncryption(dictionary) { encryptionLevel = level };
        }

        /// <summary>
        /// Returns null for any dictionary it cannot map to a handler: R outside 2..6, or R4 and
        /// above without CF/StdCF or with a missing or unknown CFM. An R3 file with a bad Length
        /// throws an IOException instead.
        /// </summary>
        internal static PdfPasswordEncryption Create(PdfDictionary dictionary, PdfLoadOptions loadOptions, byte[] documentId)
        {
            int revision = DictionaryChain.GetEntryOrDefault<PdfInteger>(dictionary, PdfName.R, PdfInteger.Zero2).Value;
            if (revision < 2 || revision > 6)
                return null;
            PdfPasswordEncryption encryption = null;
            int keyLength;
            // These defaults stay true below R4, so R2 and R3 files always report every option.
            // Only R4 and above can leave parts unencrypted.
            bool encryptContent = true;
            bool encryptEmbeddedFiles = true;
            bool encryptMetadata = true;
            if (revision >= 4)
            {
                // CF must resolve to a dictionary holding a StdCF dictionary. If either is absent,
                // the whole file is rejected with null.
                PdfDictionary cryptFilters = DictionaryChain.GetEntryResolved(dictionary, PdfName.CF, true,
                    new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
                PdfDictionary standardFilter = (cryptFilters != null
                    ? DictionaryChain.GetEntryResolved(cryptFilters, PdfName.StdCF, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary })
                    : null) as PdfDictionary;
                if (standardFilter == null)
                    return null;
                PdfName method = DictionaryChain.GetEntryOrDefault<PdfName>(standardFilter, PdfName.CFM, PdfName.None);
                if (PdfName.None.Equals(method))
                    return null;

                // StmF and StrF both default to Identity, so content counts as encrypted when
                // either names something else. Example: StmF /StdCF with no StrF gives true.
                encryptContent = !PdfName.Identity.Equals(DictionaryChain.GetEntryOrDefault<PdfName>(dictionary, PdfName.StmF, PdfName.Identity)) ||
                     !PdfName.Identity.Equals(DictionaryChain.GetEntryOrDefault<PdfName>(dictionary, PdfName.StrF, PdfName.Identity));
                // EncryptMetadata defaults to true, but it is forced to false when content is not
                // encrypted.
                encryptMetadata = encryptContent && DictionaryChain.GetEntryOrDefault<PdfBoolean>(dictionary, PdfName.EncryptMetadata, PdfBoolean.True).Value;

                encryptEmbeddedFiles = encryptContent;
                // PdfName.Empty marks a missing EFF. ReferenceEquals tells it apart from a real
                // name; with no EFF, embedded files follow the content setting.
                PdfName embeddedFilesFilter = DictionaryChain.GetEntryOrDefault<PdfName>(dictionary, PdfName.EFF, PdfName.Empty);
                // A present EFF encrypts embedded files only if it is not Identity and names a
                // dictionary inside CF. An unknown filter name turns them off.
                if (!object.ReferenceEquals(embeddedFilesFilter, PdfName.Empty))
                    encryptEmbeddedFiles = !PdfName.Identity.Equals(embeddedFilesFilter) &&
                                           DictionaryChain.GetEntryResolved(cryptFilters, embeddedFilesFilter, true,
                                               new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }) != null;
            }

            // Rebuilds the public option flags from the three booleans, so Options on a loaded
            // file reflects what its dictionary says.
            PdfEncryptionOptions options = PdfEncryptionOptions.None;
            if (encryptContent)
                options |= PdfEncryptionOptions.EncryptContent;
            if (encryptEmbeddedFiles)
                options |= PdfEncryptionOptions.EncryptEmbeddedFiles;
            if (encryptMetadata)
                options |= PdfEncryptionOptions.EncryptMetadata;

            switch (revision)
            {
                case 2:
                    // R2 always means the 5-byte key of Rc4Handler; Length is not read for it.
                    encryption = new PdfPasswordEncryption(dictionary) { encryptionLevel = PdfEncryptionLevel.RC4_40 };
                    encryption.handler = new PdfPasswordEncryption.Rc4Handler(encryption);
                    break;
                case 3:
                    // Length is in bits and defaults to 40. Example: 56 passes; 44 fails because
                    // it is not a multiple of 8; 136 fails because it is over 128.
                    keyLength = DictionaryChain.GetEntryOrDefault<PdfInteger>(dictionary, PdfName.Length, PdfInteger.Create(40)).Value;
                    if (keyLength > 128 || keyLength < 40 || keyLength % 8 != 0)
                        throw new IOException("The bit length of the key must be a multiple of 8 between 40 and 128");
                    // The level keeps the file's own bit length, so key derivation uses exactly
                    // Length / 8 bytes.
                    encryption = new PdfPasswordEncryption(dictionary) { encryptionLevel = new PdfEncryptionLevel(PdfEncryptionAlgorithm.RC4, keyLength) };
                    // Every length, 40 bits too, uses the 50-round derivation with a key of
                    // KeyLength / 8 bytes.
                    encryption.handler = new PdfPasswordEncryption.Rc4128Handler(encryption);
                    break;
                case 4:
                case 5:
                case 6:
                    PdfDictionary filters = DictionaryChain.GetEntryResolved(dictionary, PdfName.CF, true,
                        new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
                    PdfBasicObject filterEntry;
                    if (filters == null)
                        filterEntry = null;
                    else
                        filterEntry = DictionaryChain.GetEntryResolved(filters, PdfName.StdCF, true,
                            new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary });
                    PdfDictionary filter = filterEntry as PdfDictionary;
                    if (filter == null)
                        return null;
                    PdfName filterMethod = DictionaryChain.GetEntryOrDefault<PdfName>(filter, PdfName.CFM, PdfName.None);
                    // CFM picks the handler: V2 gives RC4-128, AESV2 gives AES-128, and AESV3
                    // gives AES-256. For AES-256, R6 selects the iterated hash in ComputeHash and
                    // R5 a single SHA-256.
                    if (PdfName.V2.Equals(filterMethod))
                    {
                        encryption = new PdfPasswordEncryption(dictionary) { encryptionLevel = PdfEncryptionLevel.RC4_128 };
                        encryption.handler = new PdfPasswordEncryption.Rc4128Handler(encryption);
                    }
                    else if (PdfName.AESV2.Equals(filterMethod))
                    {
                        encryption = new PdfPasswordEncryption(dictionary) { encryptionLevel = PdfEncryptionLevel.AES_128 };
                        encryption.handler = new PdfPasswordEncryption.Aes128Handler(encryption);
                    }
                    else if (PdfName.AESV3.Equals(filterMethod))
                    {
                        encryption = new PdfPasswordEncryption(dictionary) { encryptionLevel = PdfEncryptionLevel.AES_256 };
                        encryption.handler = new PdfPasswordEncryption.Aes256Handler(encryption, revision == 6);
                    }
                    else
                        return null;
                    break;
                default:
                    return null;
            }
            // Every handler is built before these fields are set. Handlers read Owner fields only
            // when a method runs, so nothing depends on them during construction.
            encryption.documentId = documentId;
            encryption.loadOptions = loadOptions;
            encryption.options = options;
            // P is taken as stored, with bits 0 and 1 cleared by & -4. A missing P defaults to -64
            // for R2 and -3904 otherwise. For example, -3904 is 0xFFFFF0C0, and & -4 leaves it
            // unchanged.
            encryption.permissions = (PdfUserAccessPermissions)(DictionaryChain.GetEntryOrDefault<PdfInteger>(dictionary, PdfName.P, PdfInteger.Create(revision == 2 ? -64 : -3904)).Value & -4);

            ((PdfBasicContainer)dictionary).Z(true);

            return encryption;
        }

        /// <summary>
        /// Serves RC4 keys longer than 40 bits and R3 files of any allowed length. It replaces key
        /// derivation and the O/U computation with the 50-pass and 20-round variants and writes R3
        /// or R4 dictionaries. Aes128Handler reuses all of this except the object cipher.
        /// </summary>
        private class Rc4128Handler : PdfPasswordEncryption.Rc4Handler
        {
            public Rc4128Handler(PdfPasswordEncryption owner) : base(owner)
            {
            }

            /// <summary>
            /// These four bytes are hashed only when metadata stays unencrypted, so the file key
            /// changes with that option.
            /// </summary>
            private static readonly byte[] MetadataMarker = new byte[] { 255, 255, 255, 255 };
            protected override byte[] DeriveEncryptionKey(byte[] userPassword, byte[] ownerEntry)
            {
                // The P entry wins when present. WriteDictionary stores P before calling this, so
                // writing and checking hash the same value. The fallback ORs with -3904
                // (0xFFFFF0C0) and clears bits 0 and 1; for example, permissions 0 give -3904.
                int permissions = DictionaryChain.GetEntryOrDefault<PdfInteger>(this.Owner.GetDictionary(), PdfName.P,
                    PdfInteger.Create(((int)this.Owner.Permissions | -3904) & -4)).Value;

                // The key length follows the level: 128 bits give 16 bytes, 40 bits give 5.
                byte[] key = new byte[this.Owner.EncryptionLevel.KeyLength / 8];

                HashDigest.Reset();
                HashDigest.BlockUpdate(userPassword, 0, userPassword.Length);
                HashDigest.BlockUpdate(ownerEntry, 0, ownerEntry.Length);
                // P is hashed little-endian, so -3904 becomes the bytes C0 F0 FF FF.
                byte[] permissionBytes = new byte[4];
                permissionBytes[0] = (byte)permissions;
                permissionBytes[1] = (byte)(permissions >> 8);
                permissionBytes[2] = (byte)(permissions >> 16);
                permissionBytes[3] = (byte)(permissions >> 24);
                HashDigest.BlockUpdate(permissionBytes, 0, 4);
                HashDigest.BlockUpdate(this.Owner.documentId, 0, this.Owner.documentId.Length);
                // The metadata option is read from Owner.Options, which Create sets from
                // EncryptMetadata before any password check.
                if (!((this.Owner.Options & PdfEncryptionOptions.EncryptMetadata) == PdfEncryptionOptions.EncryptMetadata))
                    HashDigest.BlockUpdate(Rc4128Handler.MetadataMarker, 0,
                        Rc4128Handler.MetadataMarker.Length);

                byte[] digest = new byte[HashDigest.GetDigestSize()];
                HashDigest.DoFinal(digest, 0);

                // Each pass hashes only the first key.Length bytes of the previous digest and
                // copies back that many. For a 5-byte key, digest bytes 5..15 keep the first
                // hash's values and are never read.
                for (int i = 0; i < 50; i++)
                    Array.Copy(ComputeDigest(digest, 0, key.Length), 0, digest, 0, key.Length);

                Array.Copy(digest, 0, key, 0, key.Length);
                return key;
            }

            protected override byte[] ComputeOwnerEntry(byte[] data, byte[] ownerPassword)
            {
                byte[] key;
                int i;

                byte[] result = new byte[32];
                // ownerPassword arrives already padded to 32 bytes by PadPassword in every caller.
                byte[] digest = ComputeDigest(ownerPassword, 0, ownerPassword.Length);
                key = new byte[this.Owner.EncryptionLevel.KeyLength / 8];

                // The owner digest goes through 50 passes over all its bytes (the file key's passes
                // take only key.Length bytes) before its first key.Length bytes key RC4.
                for (i = 0; i < 50; i++)
                    System.Array.Copy(ComputeDigest(digest, 0, digest.Length), digest, digest.Length);

                // data is the 32 bytes to transform: the padded user password when writing, or the
                // stored O entry when checking.
                Array.Copy(data, 0, result, 0, 32);
                // Twenty rounds, with round running from 0 to 19. Each round builds key bytes as
                // digest[j] XOR round, passes them to Rc4Cipher.Z, then runs the same result
                // buffer through Rc4Cipher.u.
                for (int round = 0; round < 20; round++)
                {
                    for (int j = 0; j < key.Length; j++)
                        key[j] = (byte)(digest[j] ^ round);
                    Rc4Cipher.Z(key);
                    Rc4Cipher.u(result);
                }

                return result;
            }

            protected override byte[] ComputeUserEntry(byte[] key)
            {
                byte[] result = new byte[32];
                HashDigest.Reset();
                HashDigest.BlockUpdate(PasswordPadding, 0, PasswordPadding.Length);
                HashDigest.BlockUpdate(this.Owner.documentId, 0, this.Owner.documentId.Length);
                byte[] digest = new byte[HashDigest.GetDigestSize()];
                HashDigest.DoFinal(digest, 0);

                // Only the first 16 bytes hold the MD5 of padding plus document ID and go through
                // the rounds. Bytes 16..31 stay zero, and CheckPassword compares only the first
                // 16.
                Array.Copy(digest, 0, result, 0, 16);
                for (int i = 16; i < 32; i++)
                    result[i] = 0;
                for (int round = 0; round < 20; round++)
                {
                    // digest is reused as scratch for the round key: its first key.Length bytes
                    // become key XOR round.
                    for (int i = 0; i < key.Length; i++)
                        digest[i] = (byte)(key[i] ^ round);
                    Rc4Cipher.Z(digest, 0, key.Length);
                    Rc4Cipher.u(result, 0, 16);
                }

                return result;
            }

            /// <summary>
            /// Uses the same owner-then-user order and 1/2/0 results as Rc4Handler, but the U
            /// comparison covers only 16 bytes, since the rest of a computed U is zero.
            /// </summary>
            public override int CheckPassword(string password)
            {
                byte[] ownerEntry;
                byte[] computedUserEntry;
                byte[] paddedPassword = PadPassword(password);

                ownerEntry = ((PdfString)this.Owner.GetDictionary()[PdfName.O]).ToArray();
                byte[] userEntry = ((PdfString)this.Owner.GetDictionary()[PdfName.U]).ToArray();
                int result;

                // The stored O and the candidate are run through ComputeOwnerEntry, and the output
                // is treated as the padded user password. A matching U then proves the candidate
                // was the owner password.
                byte[] userPassword = ComputeOwnerEntry(ownerEntry, paddedPassword);

                this.FileKey = DeriveEncryptionKey(userPassword, ownerEntry);
                computedUserEntry = ComputeUserEntry(this.FileKey);
                result = 1;
                if (!userEntry.Take(16).SequenceEqual(computedUserEntry.Take(16)))
                {
                    // Second try: the padded candidate itself is taken as the user password.
                    this.FileKey = DeriveEncryptionKey(paddedPassword, ownerEntry);
                    computedUserEntry = ComputeUserEntry(this.FileKey);
                    if (!userEntry.Take(16).SequenceEqual(computedUserEntry.Take(16)))
                    {
                        // Clearing FileKey ensures that a later PrepareObjectKey without a
                        // successful check fails rather than reusing a stale key.
                        this.FileKey = null;
                        return 0;
                    }

                    result = 2;
                }
                return result;

            }

            public override void WriteDictionary()
            {
                this.Owner.GetDictionary()[PdfName.Filter] = PdfName.Standard;

                // P is written before key derivation because DeriveEncryptionKey reads it back
                // from the dictionary.
                PdfInteger permissions = PdfInteger.Create(((int)this.Owner.Permissions | -3904) & -4);
                this.Owner.GetDictionary()[PdfName.P] = permissions;

                PdfDictionary cryptFilters, standardFilter;

                byte[] userPassword = PadPassword(this.Owner.DocumentOpenPassword);
                byte[] ownerPassword = PadPassword(this.Owner.PermissionsPassword);
                // O is built from both padded passwords. With no permissions password set, both
                // are the open password.
                byte[] ownerEntry = ComputeOwnerEntry(userPassword, ownerPassword);

                this.FileKey = DeriveEncryptionKey(userPassword, ownerEntry);
                var userEntry = ComputeUserEntry(this.FileKey);

                this.Owner.GetDictionary()[PdfName.O] = PdfString.CreateFromBytes(ownerEntry,
                    PdfStringForm.Literal);
                this.Owner.GetDictionary()[PdfName.U] = PdfString.CreateFromBytes(userEntry, PdfStringForm.Literal);

                // Only exactly EncryptAll keeps the R3/V2 layout without crypt filters. Any subset
                // needs R4/V4 with StmF, StrF, EFF and CF.
                if (this.Owner.Options == PdfEncryptionOptions.EncryptAll)
                {
                    this.Owner.GetDictionary()[PdfName.R] = PdfInteger.Create(3);

                    this.Owner.GetDictionary()[PdfName.V] = PdfInteger.Create(2);

                    this.Owner.GetDictionary()[PdfName.Length] =
                        PdfInteger.Create(this.Owner.EncryptionLevel.KeyLength);
                }
                else
                {
                    this.Owner.GetDictionary()[PdfName.R] = PdfInteger.Create(4);

                    this.Owner.GetDictionary()[PdfName.V] = PdfInteger.Create(4);

                    if ((this.Owner.Options & PdfEncryptionOptions.EncryptContent) ==
                        PdfEncryptionOptions.EncryptContent)
                    {
                        this.Owner.GetDictionary()[PdfName.StmF] = PdfName.StdCF;
                        this.Owner.GetDictionary()[PdfName.StrF] = PdfName.StdCF;

                        // Create reads a missing EFF as following the content setting, so EFF is
                        // written only when the two settings differ.
                        if (!((this.Owner.Options & PdfEncryptionOptions.EncryptEmbeddedFiles) ==
                              PdfEncryptionOptions.EncryptEmbeddedFiles))
                            this.Owner.GetDictionary()[PdfName.EFF] = PdfName.Identity;
                    }
                    else if ((this.Owner.Options & PdfEncryptionOptions.EncryptEmbeddedFiles) ==
                             PdfEncryptionOptions.EncryptEmbeddedFiles)
                        this.Owner.GetDictionary()[PdfName.EFF] = PdfName.StdCF;

                    if (!((this.Owner.Options & PdfEncryptionOptions.EncryptMetadata) ==
                          PdfEncryptionOptions.EncryptMetadata))
                        this.Owner.GetDictionary()[PdfName.EncryptMetadata] =
                            PdfBoolean.False;

                    cryptFilters = PdfDictionary.Create();
                    this.Owner.GetDictionary()[PdfName.CF] = cryptFilters;

                    standardFilter = PdfDictionary.Create();
                    cryptFilters[PdfName.StdCF] = standardFilter;

                    // The top-level Length is in bits and is left out for 40. The StdCF Length
                    // below is in bytes, for example 16 for a 128-bit key.
                    if (this.Owner.EncryptionLevel.KeyLength > 40)
                        this.Owner.GetDictionary()[PdfName.Length] =
                            PdfInteger.Create(this.Owner.EncryptionLevel.KeyLength);

                    standardFilter[PdfName.CFM] = PdfName.V2;
                    standardFilter[PdfName.Length] = PdfInteger.Create(this.Owner.EncryptionLevel.KeyLength / 8);
                    // EFOpen is used only when embedded files are the sole thing encrypted; any
                    // other combination uses DocOpen.
                    standardFilter[PdfName.AuthEvent] = this.Owner.Options == PdfEncryptionOptions.EncryptEmbeddedFiles ?
                        PdfName.EFOpen : PdfName.DocOpen;
                }
            }
        }

        /// <summary>
        /// Handles the R5/R6 AES-256 model. One 32-byte file key from IdGenerator.Z(32) serves
        /// every object and is stored in OE and UE as AesCipher output under password-derived
        /// hashes. O and U each hold a 32-byte hash plus validation and key salts, and Perms ties
        /// the permissions to the file key.
        /// </summary>
        private sealed class Aes256Handler : EncryptionHandlerBase
        {
            /// <summary>
            /// True only when Create sees R6. InitializeHandler passes false, so ComputeHash takes
            /// the single-SHA-256 path for new documents.
            /// </summary>
            private bool isRevision6;
            /// <summary>
            /// One key for every object. CheckPassword or WriteDictionary sets it, and a failed
            /// check sets it to null.
            /// </summary>
            private byte[] fileKey;

            public Aes256Handler(PdfPasswordEncryption owner, bool isRevision6) : base(owner)
            {
                this.isRevision6 = isRevision6;
            }

            private byte[] ComputeHash(byte[] password, byte[] salt, int offset, int count) => this.ComputeHash(password, salt, offset, count, null);

            /// <summary>
            /// Computes the 2.B hash algorithm given the password, random bytes (either 
            /// User validation, User key salt, Owner validation, Owner key salt), and 
            /// optionally the complete User key.
            /// </summary>
            /// <param name="password">the password bytes (at most the first 127 bytes of the password).</param>
            /// <param name="salt">the random bytes that hold the salt.</param>
            /// <param name="offset">the index of the starting position in the random bytes array to use.</param>
            /// <param name="count">the number of bytes from the random byte array to use.</param>
            /// <param name="userEntry">the complete User key needed for computing the Owner key.  If null, we are not computing an Owner key</param>
            /// <returns>the hashed password (strong password)</returns>
            private byte[] ComputeHash(byte[] password, byte[] salt, int offset, int count, byte[] userEntry)
            {
                byte[] hash;
                IDigest digest;

                // The first stage is one SHA-256 over the password, count salt bytes starting at
                // offset, and the 48-byte U entry for owner hashes. R5 stops here with 32 bytes.
                IDigest sha256 = DigestUtilities.GetDigest("SHA-256");
                sha256.BlockUpdate(password, 0, password.Length);
                sha256.BlockUpdate(salt, offset, count);
                if (userEntry != null)
                    sha256.BlockUpdate(userEntry, 0, userEntry.Length);
                hash = new byte[sha256.GetDigestSize()];
                sha256.DoFinal(hash, 0);

                if (this.isRevision6)
                {
                    IDigest sha384 = DigestUtilities.GetDigest("SHA-384");
                    IDigest sha512 = DigestUtilities.GetDigest("SHA-512");
                    int userEntryLength = userEntry != null ? userEntry.Length : 0;
                    int baseLength = password.Length + userEntryLength;
                    int i;
                    int round = 0;
                    byte[] encrypted;

                    // Each round's block is password + current hash + U, so its length changes as
                    // the hash switches between 32, 48 and 64 bytes. Example: a 5-byte password
                    // with no U and a 32-byte hash give blockLength 37 and a 2368-byte buffer.
                    do
                    {
                        int blockLength = baseLength + hash.Length;
                        byte[] buffer = new byte[blockLength * 64];

                        Array.Copy(password, 0, buffer, 0, password.Length);
                        Array.Copy(hash, 0, buffer, password.Length, hash.Length);
                        if (userEntry != null)
                            Array.Copy(userEntry, 0, buffer, password.Length + hash.Length, userEntryLength);

                        // The block is repeated 64 times by copying the first copy forward, so the
                        // buffer length is always a multiple of 64 times blockLength.
                        for (i = 1; i < 64; i++)
                            Array.Copy(buffer, 0, buffer, blockLength * i, blockLength);

                        // The cipher takes hash bytes 0..15 and 16..31, so the current hash must
                        // be at least 32 bytes, which each of the three digests provides.
                        AesCipher cipher = new AesCipher(true, hash.Take(16).ToArray(), hash.Skip(16).Take(16).ToArray());
                        encrypted = cipher.Z(buffer, 0, buffer.Length);

                        // The first 16 output bytes, read as an unsigned big-endian number mod 3,
                        // pick the next digest. Since 256 mod 3 is 1, this equals the byte sum mod
                        // 3.
                        switch (new BigInteger(1, encrypted.Take(16).ToArray()).Remainder(BigInteger.ValueOf(3)).IntValue)
                        {
                            case 0:
                                digest = sha256;
                                break;
                            case 1:
                                digest = sha384;
                                break;
                            case 2:
                                digest = sha512;
                                break;
                            default:
                                digest = null;
                                break;
                        }

                        // The chosen digest object is reused across rounds and was left finished
                        // by DoFinal, so it is reset before hashing the whole encrypted buffer.
                        digest.Reset();
                        digest.BlockUpdate(encrypted, 0, encrypted.Length);
                        hash = new byte[digest.GetDigestSize()];
                        digest.DoFinal(hash, 0);

                        // Rounds 0..63 always run. After that the loop continues while the last
                        // encrypted byte exceeds round - 32; for example, after the 64th round,
                        // round is 64 and the loop ends once that byte is 32 or less.
                        round++;
                    } while (round <= 63 || (encrypted[encrypted.Length - 1] & 0xFF) > round - 32);

                    // SHA-384 and SHA-512 results are cut to 32 bytes, so callers always get a
                    // 32-byte hash for comparison and as an AES key.
                    hash = hash.Length == 32 ? hash : hash.Take(32).ToArray();
                }
                return hash;
            }

            /// <summary>
            /// Does nothing, as this security model uses the same key for every object.
            /// </summary>
            /// <param name="id">The object number/generation number.</param>
            public override void PrepareObjectKey(PdfIndirectObjectIdentifier id)
            {
            }

            /// <summary>
            /// Encrypts the data with AES in cipher block chaining mode, using a
            /// random initialization vector.
            /// </summary>
            /// <param name="data">array containing the data to encrypt</param>
            /// <returns>initialization vector (16 bytes of pseudo-random data) + 
            /// encrypted data</returns>
            public override byte[] EncryptData(byte[] data)
            {
                MemoryStream output = new MemoryStream();
                PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new AesFastEngine()));
                KeyParameter keyParameter = new KeyParameter(this.fileKey);
                // The 16 IdGenerator bytes are the IV and are written first, so DecryptData can
                // read them back from the front.
                byte[] iv = IdGenerator.Z(16);

                output.Write(iv, 0, iv.Length);
                ParametersWithIV parameters = new ParametersWithIV(keyParameter, iv);
                cipher.Init(true, parameters);
                // ProcessBytes emits only whole blocks; the padded last block comes from DoFinal.
                // That is why the output is assembled from two writes.
                byte[] buffer = new byte[Math.Max(0, cipher.GetUpdateOutputSize(data.Length))];
                output.Write(buffer, 0, cipher.ProcessBytes(data, 0, data.Length, buffer, 0));
                buffer = new byte[Math.Max(0, cipher.GetOutputSize(0))];
                int length = 0;
                try
                {
                    length = cipher.DoFinal(buffer, 0);
                }
                catch { }

                output.Write(buffer, 0, length);

                return output.ToArray();
            }
            /// <summary>
            /// Takes data encrypted in block mode using AES with a 256 bit key, 
            /// and then decrypts it using the initialization vector contained therein.
            /// </summary>
            /// <param name="data">The encrypted data with the initialization vector
            /// prepended as the first 16 bytes of the array</param>
            /// <returns>the decrypted data</returns>
            public override byte[] DecryptData(byte[] data)
            {
                // Input of 16 bytes or fewer has no room for ciphertext after the IV and yields an
                // empty array.
                if (data.Length <= 16)
                    return new byte[0];
                PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new AesFastEngine()));
                KeyParameter keyParameter = new KeyParameter(this.fileKey);
                byte[] buffer;
                MemoryStream output;
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                int length;
                ParametersWithIV parameters = new ParametersWithIV(keyParameter, iv);
                cipher.Init(false, parameters);

                output = new MemoryStream();
                buffer = new byte[Math.Max(0, cipher.GetUpdateOutputSize(data.Length - 16))];
                // The ciphertext starts right after the IV, at offset 16.
                output.Write(buffer, 0, cipher.ProcessBytes(data, 16, data.Length - 16, buffer, 0));
                buffer = new byte[Math.Max(0, cipher.GetOutputSize(0))];
                length = 0;
                try
                {
                    length = cipher.DoFinal(buffer, 0);
                }
                catch { }
                output.Write(buffer, 0, length);

                return output.ToArray();
            }

            /// <summary>
            /// Checks the password first as the owner password and then as the user password,
            /// and on success sets the file key decrypted from the /OE or /UE entry and
            /// validates it against the /Perms entry.
            /// </summary>
            /// <param name="password">The password to check.</param>
            /// <returns>1 if the owner password matched, 2 if the user password matched, otherwise zero.</returns>
            public override int CheckPassword(string password)
            {
                byte[] hash, userEntry;
                // Passwords are UTF-8 cut to 127 bytes, the same rule WriteDictionary uses; a null
                // password acts as empty.
                byte[] passwordBytes = password == null ? new byte[0] : System.Text.Encoding.UTF8.GetBytes(password).Take(127).ToArray();

                byte[] ownerEntry = ((PdfString)this.Owner.GetDictionary()[PdfName.O]).ToArray();
                userEntry = ((PdfString)this.Owner.GetDictionary()[PdfName.U]).ToArray();

                byte[] ownerKeyEntry = ((PdfString)this.Owner.GetDictionary()[PdfName.OE]).ToArray();
                byte[] userKeyEntry = ((PdfString)this.Owner.GetDictionary()[PdfName.UE]).ToArray();
                byte[] permsEntry = ((PdfString)this.Owner.GetDictionary()[PdfName.Perms]).ToArray();
                int result;

                // O bytes 32..39 are the owner validation salt, and the full U is mixed in, so an
                // owner check also depends on U.
                hash = this.ComputeHash(passwordBytes, ownerEntry, 32, 8, userEntry);
                if (hash.Take(32).SequenceEqual(ownerEntry.Take(32)))
                {
                    result = 1;
                    // The key salt at O bytes 40..47 gives the hash under which OE holds the file
                    // key.
                    hash = this.ComputeHash(passwordBytes, ownerEntry, 40, 8, userEntry);
                    AesCipher ownerCipher = new AesCipher(false, hash);
                    this.fileKey = ownerCipher.Z(ownerKeyEntry, 0, ownerKeyEntry.Length);
                }
                else
                {
                    result = 2;
                    // User checks omit U: U bytes 32..39 validate the password and bytes 40..47
                    // unlock UE.
                    hash = this.ComputeHash(passwordBytes, userEntry, 32, 8);
                    if (!hash.Take(32).SequenceEqual(userEntry.Take(32)))
                    {
                        this.fileKey = null;
                        return 0;
                    }

                    hash = this.ComputeHash(passwordBytes, userEntry, 40, 8);
                    AesCipher userCipher = new AesCipher(false, hash);
                    this.fileKey = userCipher.Z(userKeyEntry, 0, userKeyEntry.Length);
                }

                // The Perms output under the recovered key must carry 'adb' at bytes 9..11.
                // Otherwise the key is dropped and 0 is returned, even after a matching hash.
                AesCipher permsCipher = new AesCipher(false, this.fileKey);
                byte[] perms = permsCipher.Z(permsEntry, 0, permsEntry.Length);
                if (perms[9] != 'a' || perms[10] != 'd' || perms[11] != 'b')
                {
                    this.fileKey = null;
                    return 0;
                }

                return result;
            }

            /// <summary>
            /// <para>
            /// Derive new values for the encryption dictionary for /O, /U, /OE, /UE, and /Perms.
            /// </para>
            /// <para>
            /// The algorithms used can be found in Algorithms 2.B, 8, 9, and 10 from the PDF 32000-1:2008
            /// specification.
            /// </para>
            /// </summary>
            public override void WriteDictionary()
            {
                byte[] hash, perms, userEntry;
                int permissions;
                PdfDictionary standardFilter;
                byte[] userSalt, ownerSalt;

                // A null or empty password becomes zero bytes, and any other is cut to 127 UTF-8
                // bytes, as CheckPassword reads it.
                byte[] userPassword = string.IsNullOrEmpty(this.Owner.DocumentOpenPassword) ? Array.Empty<byte>() : System.Text.Encoding.UTF8.GetBytes(this.Owner.DocumentOpenPassword).Take(127).ToArray();
                byte[] ownerPassword = string.IsNullOrEmpty(this.Owner.PermissionsPassword) ? Array.Empty<byte>() : System.Text.Encoding.UTF8.GetBytes(this.Owner.PermissionsPassword).Take(127).ToArray();

                // Fresh salts and a fresh file key on every call, so each write replaces all of O,
                // U, OE, UE and Perms together.
                userSalt = IdGenerator.Z(16);
                ownerSalt = IdGenerator.Z(16);

                /* Generate the key */
                this.fileKey = IdGenerator.Z(32);

                /* Derive the User Keys */
                hash = this.ComputeHash(userPassword, userSalt, 0, 8);
                // U is 48 bytes: the 32-byte hash over salt bytes 0..7, then all 16 salt bytes.
                // CheckPassword therefore finds the validation salt at 32..39 and the key salt at
                // 40..47.
                userEntry = new byte[48];
                Array.Copy(hash, 0, userEntry, 0, 32);
                Array.Copy(userSalt, 0, userEntry, 32, 16);

                // The hash over key-salt bytes 8..15 keys the AesCipher that produces UE from the
                // file key.
                hash = this.ComputeHash(userPassword, userSalt, 8, 8);
                AesCipher userCipher = new AesCipher(true, hash);
                byte[] ownerEntry;
                PdfDictionary cryptFilters;
                byte[] userKeyEntry = userCipher.Z(this.fileKey, 0, this.fileKey.Length);

                /* Derive the Owner Keys */
                hash = this.ComputeHash(ownerPassword, ownerSalt, 0, 8, userEntry);
                // O is built the same way but hashes the finished U, so U must be complete before
                // this step.
                ownerEntry = new byte[48];
                Array.Copy(hash, 0, ownerEntry, 0, 32);
                Array.Copy(ownerSalt, 0, ownerEntry, 32, 16);

                hash = this.ComputeHash(ownerPassword, ownerSalt, 8, 8, userEntry);
                AesCipher ownerCipher = new AesCipher(true, hash);
                byte[] ownerKeyEntry = ownerCipher.Z(this.fileKey, 0, this.fileKey.Length);

                /* Generate the encrypted (with the key) perms value */
                permissions = ((int)this.Owner.Permissions | -3904) & -4;

                // Perms is 16 bytes: P little-endian in 0..3, FF in 4..7, 'T' or 'F' for metadata
                // in 8, and 'adb' in 9..11. Bytes 12..15 keep what IdGenerator.Z(16) returned.
                perms = IdGenerator.Z(16);
                perms[0] = (byte)permissions;
                perms[1] = (byte)(permissions >> 8);
                perms[2] = (byte)(permissions >> 16);
                perms[3] = (byte)(permissions >> 24);
                perms[4] = 0xFF;
                perms[5] = 0xFF;
                perms[6] = 0xFF;
                perms[7] = 0xFF;
                perms[8] = (this.Owner.Options & PdfEncryptionOptions.EncryptMetadata) ==
                       PdfEncryptionOptions.EncryptMetadata
                    ? (byte)'T' : (byte)'F';
                perms[9] = (byte)'a';
                perms[10] = (byte)'d';
                perms[11] = (byte)'b';

                AesCipher permsCipher = new AesCipher(true, this.fileKey);
                byte[] permsEnc = permsCipher.Z(perms, 0, perms.Length);

                this.Owner.GetDictionary()[PdfName.Filter] = PdfName.Standard;
                // P uses the same formula as the Perms bytes above, so the plain entry and the
                // Perms copy agree.
                this.Owner.GetDictionary()[PdfName.P] =
                    PdfInteger.Create(((int)this.Owner.Permissions | -3904) & -4);

                this.Owner.GetDictionary()[PdfName.O] = PdfString.CreateFromBytes(ownerEntry,
                    PdfStringForm.Literal);
                this.Owner.GetDictionary()[PdfName.U] = PdfString.CreateFromBytes(userEntry, PdfStringForm.Literal);
                this.Owner.GetDictionary()[PdfName.Perms] = PdfString.CreateFromBytes(permsEnc,
                    PdfStringForm.Literal);
                this.Owner.GetDictionary()[PdfName.OE] = PdfString.CreateFromBytes(ownerKeyEntry, PdfStringForm.Literal);
                this.Owner.GetDictionary()[PdfName.UE] = PdfString.CreateFromBytes(userKeyEntry, PdfStringForm.Literal);

                // A loaded R6 handler writes R6 again; new documents get R5.
                this.Owner.GetDictionary()[PdfName.R] = PdfInteger.Create(this.isRevision6 ? 6 : 5);

                this.Owner.GetDictionary()[PdfName.V] = PdfInteger.Create(5);

                // The EFF rules match the RC4 and AES-128 writers: EFF is written only when
                // embedded files differ from the content setting.
                if ((this.Owner.Options & PdfEncryptionOptions.EncryptContent) ==
                    PdfEncryptionOptions.EncryptContent)
                {
                    this.Owner.GetDictionary()[PdfName.StmF] = PdfName.StdCF;
                    this.Owner.GetDictionary()[PdfName.StrF] = PdfName.StdCF;

                    if (!((this.Owner.Options & PdfEncryptionOptions.EncryptEmbeddedFiles) ==
                          PdfEncryptionOptions.EncryptEmbeddedFiles))
                        this.Owner.GetDictionary()[PdfName.EFF] = PdfName.Identity;
                }
                else if ((this.Owner.Options & PdfEncryptionOptions.EncryptEmbeddedFiles) ==
                         PdfEncryptionOptions.EncryptEmbeddedFiles)
                {
                    this.Owner.GetDictionary()[PdfName.EFF] = PdfName.StdCF;
                }

                if (!((this.Owner.Options & PdfEncryptionOptions.EncryptMetadata) == PdfEncryptionOptions.EncryptMetadata))
                    this.Owner.GetDictionary()[PdfName.EncryptMetadata] =
                        PdfBoolean.False;

                cryptFilters = PdfDictionary.Create();
                this.Owner.GetDictionary()[PdfName.CF] = cryptFilters;

                standardFilter = PdfDictionary.Create();
                cryptFilters[PdfName.StdCF] = standardFilter;

                standardFilter[PdfName.CFM] = PdfName.AESV3;
                // This Length is in bytes, 32 for the 256-bit key.
                standardFilter[PdfName.Length] = PdfInteger.Create(32);
                standardFilter[PdfName.AuthEvent] = this.Owner.Options == PdfEncryptionOptions.EncryptEmbeddedFiles ? PdfName.EFOpen : PdfName.DocOpen;
            }
        }
        /// <summary>
        /// The contract each handler meets. CheckPassword returns 0, 1 or 2 and sets the key it
        /// needs. PrepareObjectKey runs before EncryptData or DecryptData. WriteDictionary fills
        /// the owner's dictionary and key for a new document.
        /// </summary>
        private abstract class EncryptionHandlerBase
        {
            protected PdfPasswordEncryption Owner;

            public abstract void PrepareObjectKey(PdfIndirectObjectIdentifier id);
            public abstract int CheckPassword(string password);
            public abstract byte[] EncryptData(byte[] data);
            public abstract byte[] DecryptData(byte[] data);
            public abstract void WriteDictionary();

            protected EncryptionHandlerBase(PdfPasswordEncryption owner)
            {
                this.Owner = owner;
            }
        }
        /// <summary>
        /// The R2 handler with a 5-byte file key. Rc4128Handler and Aes128Handler build on its
        /// padding, digest helper and object-key scheme.
        /// </summary>
        private class Rc4Handler : PdfPasswordEncryption.EncryptionHandlerBase
        {
            /// <summary>
            /// Per-object key from PrepareObjectKey. It is overwritten for each object, so it is
            /// valid only for the last identifier prepared.
            /// </summary>
            protected byte[] ObjectKey;
            /// <summary>
            /// Set by CheckPassword or WriteDictionary and null after a failed check;
            /// PrepareObjectKey needs it to be non-null.
            /// </summary>
            protected byte[] FileKey;

            public Rc4Handler(PdfPasswordEncryption owner) : base(owner)
            {
            }

            /// <summary>
            /// One byte per character. Characters outside Latin-1 become '?' under the default
            /// replacement fallback, so different passwords can pad to the same bytes.
            /// </summary>
            private static readonly System.Text.Encoding Latin1 = System.Text.Encoding.GetEncoding("ISO-8859-1");
            /// <summary>
            /// Each handler has its own cipher and MD5 digest, so documents on different threads do
            /// not share them. Each use rekeys or resets them first.
            /// </summary>
            protected Rc4Cipher Rc4Cipher = new Rc4Cipher();
            protected IDigest HashDigest = DigestUtilities.GetDigest("MD5");

            /// <summary>
            /// Fills short passwords. The 128-bit scheme also hashes it alone in ComputeUserEntry,
            /// and the 40-bit scheme passes it to Rc4Cipher.Z to form U.
            /// </summary>
            protected static readonly byte[] PasswordPadding = new byte[] {
                (byte) 0x28, (byte) 0xBF, (byte) 0x4E, (byte) 0x5E, (byte) 0x4E,
                (byte) 0x75, (byte) 0x8A, (byte) 0x41, (byte) 0x64, (byte) 0x00,
                (byte) 0x4E, (byte) 0x56, (byte) 0xFF, (byte) 0xFA, (byte) 0x01,
                (byte) 0x08, (byte) 0x2E, (byte) 0x2E, (byte) 0x00, (byte) 0xB6,
                (byte) 0xD0, (byte) 0x68, (byte) 0x3E, (byte) 0x80, (byte) 0x2F,
                (byte) 0x0C, (byte) 0xA9, (byte) 0xFE, (byte) 0x64, (byte) 0x53,
                (byte) 0x69, (byte) 0x7A
            };

            /// <summary>
            /// Example: "abc" gives its 3 bytes followed by the first 29 padding bytes. A
            /// 40-character password keeps only its first 32 bytes, and null or empty gives the
            /// padding alone.
            /// </summary>
            protected static byte[] PadPassword(string password)
            {
                byte[] result = new byte[32];
                if (string.IsNullOrEmpty(password))
                    Array.Copy(PasswordPadding, 0, result, 0, 32);
                else
                {
                    byte[] passwordBytes = Latin1.GetBytes(password);
                    Array.Copy(passwordBytes, 0, result, 0, Math.Min(passwordBytes.Length, 32));
                    if (passwordBytes.Length < 32)
                        Array.Copy(PasswordPadding, 0, result, passwordBytes.Length, 32 - passwordBytes.Length);
                }

                return result;
            }

            /// <summary>
            /// Resets the shared HashDigest, so it must never be called while another hash on that
            /// digest is partly fed.
            /// </summary>
            protected byte[] ComputeDigest(byte[] data, int offset, int count)
            {
                HashDigest.Reset();
                HashDigest.BlockUpdate(data, offset, count);
                byte[] digest = new byte[HashDigest.GetDigestSize()];
                HashDigest.DoFinal(digest, 0);

                return digest;
            }

            /// <summary>
            /// The P entry is used when present. The fallback sets every bit from 6 up (-64) and
            /// clears bits 0 and 1.
            /// </summary>
            protected virtual byte[] DeriveEncryptionKey(byte[] userPassword, byte[] ownerEntry)
            {
                int permissions = DictionaryChain.GetEntryOrDefault<PdfInteger>(this.Owner.GetDictionary(), PdfName.P,
                    PdfInteger.Create(((int)this.Owner.Permissions | -64) & -4)).Value;

                // Only the first 5 of the 16 MD5 bytes are kept, giving the 40-bit key.
                byte[] key = new byte[5];

                HashDigest.Reset();
                HashDigest.BlockUpdate(userPassword, 0, userPassword.Length);
                HashDigest.BlockUpdate(ownerEntry, 0, ownerEntry.Length);
                byte[] permissionBytes = new byte[4];
                permissionBytes[0] = (byte)permissions;
                permissionBytes[1] = (byte)(permissions >> 8);
                permissionBytes[2] = (byte)(permissions >> 16);
                permissionBytes[3] = (byte)(permissions >> 24);
                HashDigest.BlockUpdate(permissionBytes, 0, 4);
                HashDigest.BlockUpdate(this.Owner.documentId, 0, this.Owner.documentId.Length);

                byte[] digest = new byte[HashDigest.GetDigestSize()];
                HashDigest.DoFinal(digest, 0);

                Array.Copy(digest, 0, key, 0, key.Length);

                return key;
            }

            protected virtual byte[] ComputeOwnerEntry(byte[] data, byte[] ownerPassword)
            {
                byte[] result = new byte[32]; // O field
                byte[] digest = 
                    ComputeDigest(ownerPassword, 0, ownerPassword.Length);

                // Only 5 digest bytes are passed, matching the 40-bit key. There is no 50-pass
                // loop and no 20 rounds here.
                Rc4Cipher.Z(digest, 0, 5);
                Rc4Cipher.Z(data, result);

                return result;
            }

            protected virtual byte[] ComputeUserEntry(byte[] key)
            {
                byte[] result = new byte[32]; // U field

                // ComputeUserEntry here depends on the file key alone, so writing and checking
                // produce the same 32 bytes for the same key.
                Rc4Cipher.Z(key); Rc4Cipher.Z(PasswordPadding, result);

                return result;
            }

            /// <summary>
            /// The object number contributes its low 3 bytes and the generation number its low 2,
            /// both little-endian.
            /// </summary>
            public override void PrepareObjectKey(PdfIndirectObjectIdentifier id)
            {
                HashDigest.Reset();

                byte[] idBytes = new byte[5];
                idBytes[0] = (byte)id.ObjectNumber;
                idBytes[1] = (byte)(id.ObjectNumber >> 8);
                idBytes[2] = (byte)(id.ObjectNumber >> 16);
                idBytes[3] = (byte)id.GenerationNumber;
                idBytes[4] = (byte)(id.GenerationNumber >> 8);

                // The file key comes first and the identifier bytes follow, so every object of a
                // document gets a distinct key from the same file key.
                HashDigest.BlockUpdate(this.FileKey, 0, this.FileKey.Length);
                HashDigest.BlockUpdate(idBytes, 0, 5);

                byte[] digest = new byte[HashDigest.GetDigestSize()];
                HashDigest.DoFinal(digest, 0);

                // The result is the file key length plus 5, capped at 16: a 5-byte key gives 10
                // bytes and a 16-byte key gives 16.
                this.ObjectKey = new byte[Math.Min(16, this.FileKey.Length + 5)];
                Array.Copy(digest, this.ObjectKey, this.ObjectKey.Length);
            }


            public override byte[] EncryptData(byte[] data)
            {
                byte[] result = new byte[data.Length];

                // Rc4Cipher.Z receives ObjectKey again on every call before the data. DecryptData
                // has the identical body.
                Rc4Cipher.Z(this.ObjectKey, 0, this.ObjectKey.Length);
                Rc4Cipher.Z(data, 0, data.Length, result, 0);

                return result;
            }

            public override byte[] DecryptData(byte[] data)
            {
                byte[] result = new byte[data.Length];

                Rc4Cipher.Z(this.ObjectKey, 0, this.ObjectKey.Length);
                Rc4Cipher.Z(data, 0, data.Length, result, 0);

                return result;
            }

            /// <summary>
            /// Tries the candidate as the owner password, then as the user password, comparing all
            /// 32 bytes of U. Returns 1, 2 or 0.
            /// </summary>
            public override int CheckPassword(string password)
            {
                byte[] paddedPassword = PadPassword(password);

                byte[] ownerEntry = ((PdfString)this.Owner.GetDictionary()[PdfName.O]).ToArray();
                byte[] userEntry = ((PdfString)this.Owner.GetDictionary()[PdfName.U]).ToArray();
                byte[] userPassword;
                int result;

                // With the padded candidate as key material, ComputeOwnerEntry applied to the
                // stored O yields the bytes taken as the padded user password.
                userPassword = ComputeOwnerEntry(ownerEntry, paddedPassword);

                this.FileKey = DeriveEncryptionKey(userPassword, ownerEntry);
                byte[] checkU = ComputeUserEntry(this.FileKey);
                result = 1;
                if (!userEntry.Take(32).SequenceEqual(checkU.Take(32)))
                {
                    // Second try: the padded candidate itself is treated as the user password.
                    this.FileKey = DeriveEncryptionKey(paddedPassword, ownerEntry);
                    checkU = ComputeUserEntry(this.FileKey);
                    if (!userEntry.Take(32).SequenceEqual(checkU.Take(32)))
                    {
                        this.FileKey = null;
                        return 0;
                    }

                    result = 2;
                }
                return result;
            }

            public override void WriteDictionary()
            {
                byte[] userPassword, ownerPassword;

                this.Owner.GetDictionary()[PdfName.Filter] = PdfName.Standard;
                // Options is never read on this path, so R2/V1 output always covers everything.
                this.Owner.GetDictionary()[PdfName.R] = PdfInteger.Create(2);
                this.Owner.GetDictionary()[PdfName.V] = PdfInteger.Create(1);
                // P is written before DeriveEncryptionKey reads it back. ~3 equals -4, so both
                // forms used in this file clear bits 0 and 1.
                this.Owner.GetDictionary()[PdfName.P] =
                    PdfInteger.Create(((int)this.Owner.Permissions | -3904) &
                                      ~3);

                userPassword = PadPassword(this.Owner.DocumentOpenPassword);
                ownerPassword = PadPassword(this.Owner.PermissionsPassword);

                // O comes first because DeriveEncryptionKey hashes it into the file key.
                byte[] ownerEntry = ComputeOwnerEntry(userPassword, ownerPassword);
                this.FileKey = DeriveEncryptionKey(userPassword, ownerEntry);

                var userEntry = ComputeUserEntry(this.FileKey);
                this.Owner.GetDictionary()[PdfName.O] = PdfString.CreateFromBytes(ownerEntry, PdfStringForm.Literal);
                this.Owner.GetDictionary()[PdfName.U] = PdfString.CreateFromBytes(userEntry, PdfStringForm.Literal);
            }
        }
        /// <summary>
        /// Keeps Rc4128Handler's key derivation, password check and O/U computation. It replaces
        /// only the per-object key, the AES-CBC data cipher and the R4/V4 AESV2 dictionary.
        /// </summary>
        private sealed class Aes128Handler : Rc4128Handler
        {
            public Aes128Handler(PdfPasswordEncryption owner) : base(owner)
            {
            }

            /// <summary>
            /// Hashed after the 5 identifier bytes; this is the only input that differs from the
            /// RC4 object key.
            /// </summary>
            private static readonly byte[] AesSalt = new byte[] { 115, 65, 108, 84 };

            /// <summary>
            /// Derives the key of an object from the file key, the object number,
            /// the generation number and the AES salt.
            /// </summary>
            /// <param name="id">PDF indirect object ID.</param>
            public override void PrepareObjectKey(PdfIndirectObjectIdentifier id)
            {
                HashDigest.Reset();

                byte[] idBytes = new byte[5];
                idBytes[0] = (byte)id.ObjectNumber;
                idBytes[1] = (byte)(id.ObjectNumber >> 8);
                idBytes[2] = (byte)(id.ObjectNumber >> 16);
                idBytes[3] = (byte)id.GenerationNumber;
                idBytes[4] = (byte)(id.GenerationNumber >> 8);

                HashDigest.BlockUpdate(this.FileKey, 0, this.FileKey.Length);
                HashDigest.BlockUpdate(idBytes, 0, 5);
                HashDigest.BlockUpdate(Aes128Handler.AesSalt, 0,
                    Aes128Handler.AesSalt.Length);

                byte[] digest = new byte[HashDigest.GetDigestSize()];
                HashDigest.DoFinal(digest, 0);

                // A 128-bit file key gives 16 bytes, the AES-128 key size.
                this.ObjectKey = new byte[Math.Min(16, this.FileKey.Length + 5)];
                Array.Copy(digest, this.ObjectKey, this.ObjectKey.Length);
            }

            public override byte[] EncryptData(byte[] data)
            {
                MemoryStream output = new MemoryStream();
                PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new AesFastEngine()));
                KeyParameter keyParameter = new KeyParameter(this.ObjectKey);
                // The IV goes in front of the ciphertext, and DecryptData reads it back from bytes
                // 0..15.
                byte[] iv = IdGenerator.Z(16);

                output.Write(iv, 0, iv.Length);

                ParametersWithIV parameters = new ParametersWithIV(keyParameter, iv);
                cipher.Init(true, parameters);

                // Whole blocks come from ProcessBytes and the padded final block from DoFinal.
                byte[] buffer = new byte[Math.Max(0, cipher.GetUpdateOutputSize(data.Length))];
                output.Write(buffer, 0, cipher.ProcessBytes(data, 0, data.Length, buffer, 0));
                buffer = new byte[Math.Max(0, cipher.GetOutputSize(0))];
                int length = 0;
                try
                {
                    length = cipher.DoFinal(buffer, 0);
                }
                catch
                {
                }

                output.Write(buffer, 0, length);

                return output.ToArray();
            }

            public override byte[] DecryptData(byte[] data)
            {
                // Data without at least one byte past the 16-byte IV yields an empty array.
                if (data.Length <= 16)
                    return new byte[0];
                PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new AesFastEngine()));
                KeyParameter keyParameter = new KeyParameter(this.ObjectKey);
                byte[] buffer;
                MemoryStream output;
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                int length;

                ParametersWithIV parameters = new ParametersWithIV(keyParameter, iv);
                cipher.Init(false, parameters);

                output = new MemoryStream();
                buffer = new byte[Math.Max(0, cipher.GetUpdateOutputSize(data.Length - 16))];
                // The ciphertext starts at offset 16, after the IV.
                output.Write(buffer, 0, cipher.ProcessBytes(data, 16, data.Length - 16, buffer, 0));
                buffer = new byte[Math.Max(0, cipher.GetOutputSize(0))];
                length = 0;
                try
                {
                    length = cipher.DoFinal(buffer, 0);
                }
                catch
                {
                }

                output.Write(buffer, 0, length);

                return output.ToArray();
            }

            /// <summary>
            /// Unlike Rc4128Handler, this writer always writes R4/V4 and a CF dictionary,
            /// EncryptAll included.
            /// </summary>
            public override void WriteDictionary()
            {
                byte[] userPassword, ownerPassword;

                this.Owner.GetDictionary()[PdfName.Filter] = PdfName.Standard;
                // P is written before DeriveEncryptionKey reads it back from the dictionary.
                this.Owner.GetDictionary()[PdfName.P] =
                    PdfInteger.Create(((int)this.Owner.Permissions | -3904) & ~3);

                userPassword = PadPassword(this.Owner.DocumentOpenPassword);
                ownerPassword = PadPassword(this.Owner.PermissionsPassword);

                byte[] ownerEntry = ComputeOwnerEntry(userPassword, ownerPassword);
                this.FileKey = DeriveEncryptionKey(userPassword, ownerEntry);

                var userEntry = ComputeUserEntry(this.FileKey);
                this.Owner.GetDictionary()[PdfName.O] = PdfString.CreateFromBytes(ownerEntry, PdfStringForm.Literal);
                this.Owner.GetDictionary()[PdfName.U] = PdfString.CreateFromBytes(userEntry, PdfStringForm.Literal);

                this.Owner.GetDictionary()[PdfName.R] = PdfInteger.Create(4);
                this.Owner.GetDictionary()[PdfName.V] = PdfInteger.Create(4);

                // The EFF and EncryptMetadata rules here match the other writers, so Create
                // rebuilds the same Options from the written dictionary.
                if ((this.Owner.Options & PdfEncryptionOptions.EncryptContent) ==
                    PdfEncryptionOptions.EncryptContent)
                {
                    this.Owner.GetDictionary()[PdfName.StmF] = PdfName.StdCF;
                    this.Owner.GetDictionary()[PdfName.StrF] = PdfName.StdCF;

                    if (!((this.Owner.Options & PdfEncryptionOptions.EncryptEmbeddedFiles) ==
                          PdfEncryptionOptions.EncryptEmbeddedFiles))
                        this.Owner.GetDictionary()[PdfName.EFF] = PdfName.Identity;
                }
                else if ((this.Owner.Options & PdfEncryptionOptions.EncryptEmbeddedFiles) ==
                         PdfEncryptionOptions.EncryptEmbeddedFiles)
                    this.Owner.GetDictionary()[PdfName.EFF] = PdfName.StdCF;

                if (!((this.Owner.Options & PdfEncryptionOptions.EncryptMetadata) ==
                      PdfEncryptionOptions.EncryptMetadata))
                    this.Owner.GetDictionary()[PdfName.EncryptMetadata] = PdfBoolean.False;

                PdfDictionary CF = PdfDictionary.Create();
                this.Owner.GetDictionary()[PdfName.CF] = CF;
                PdfDictionary StdCF = PdfDictionary.Create();
                CF[PdfName.StdCF] = StdCF;
                StdCF[PdfName.CFM] = PdfName.AESV2;
                // The StdCF Length is 16 bytes for the 128-bit key. AuthEvent is EFOpen only when
                // embedded files are the sole thing encrypted.
                StdCF[PdfName.Length] = PdfInteger.Create(16);
                StdCF[PdfName.AuthEvent] = this.Owner.Options == PdfEncryptionOptions.EncryptEmbeddedFiles ?
                     PdfName.EFOpen : PdfName.DocOpen;
            }
        }
    }
}
