/*
 * Checks the library's password encryption, digital signatures, time stamps, DSS data and PKCS#11
 * signing against independent implementations. The standard security handler algorithms are
 * recomputed here with MD5, RC4 from BouncyCastle, AES and SHA-256, and the results are compared
 * with the saved bytes. CMS signatures are parsed and verified with BouncyCastle. Save writes a
 * one-page document with a known title, and decrypting that title proves a derived key is right.
 * Body, Literal, Integer and EncryptDictionary read raw values out of the Latin-1 text of the
 * file. Signing goes through SignAndSave, which checks the byte range, then Sign, which verifies
 * the CMS.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Tsp;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;
using SautinSoft.Pdf.Forms;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Security;
using Xunit;

namespace SautinSoft.Pdf.Tests
{
    public class SecurityTests
    {
        /// <summary>
        /// The 32-byte pad that the password algorithms below append to every password before
        /// cutting to 32 bytes. It is also the plaintext of a revision 2 /U and part of the
        /// revision 3+ /U hash input.
        /// </summary>
        private static readonly byte[] Padding = Convert.FromHexString("28BF4E5E4E758A4164004E56FFFA01082E2E00B6D0683E802F0CA9FE6453697A");

        /// <summary>
        /// Every document gets the title "Secret title", so tests can see whether it shows in the
        /// file and whether decryption recovers it. fill runs before configure and can add content
        /// such as DSS data.
        /// </summary>
        private static string Save(Action<PdfSaveOptions> configure, Action<PdfDocument> fill = null)
        {
            var document = new PdfDocument();
            document.Pages.Add();
            document.Info.Title = "Secret title";
            fill?.Invoke(document);
            var options = new PdfSaveOptions();
            configure(options);
            var output = new MemoryStream();
            document.Save(output, options);
            return Encoding.Latin1.GetString(output.ToArray());
        }

        private static PdfPasswordEncryption Encrypt(PdfSaveOptions options, PdfEncryptionLevel level, string user, string owner)
        {
            var encryption = options.SetPasswordEncryption();
            encryption.EncryptionLevel = level;
            encryption.DocumentOpenPassword = user;
            encryption.PermissionsPassword = owner;
            return encryption;
        }

        /// <summary>
        /// The leading "\n" keeps a search for object 2 from landing inside "12 0 obj". The result
        /// runs from the object header up to endobj. A missing object makes IndexOf return −1, and
        /// Substring then throws.
        /// </summary>
        private static string Body(string pdf, int number)
        {
            int start = pdf.IndexOf("\n" + number + " 0 obj", StringComparison.Ordinal);
            return pdf.Substring(start, pdf.IndexOf("endobj", start, StringComparison.Ordinal) - start);
        }

        private static string EncryptDictionary(string pdf) => Body(pdf, int.Parse(Regex.Match(pdf, @"/Encrypt (\d+) 0 R").Groups[1].Value));

        /// <summary>
        /// Reads the first "/Key n" with a single space, allowing a minus sign because /P is
        /// usually negative. A missing key gives an empty group, and int.Parse throws.
        /// </summary>
        private static int Integer(string dictionary, string key) => int.Parse(Regex.Match(dictionary, "/" + key + @" (-?\d+)").Groups[1].Value);

        /// <summary>Reads a literal string value, undoing the escapes that the writer uses.</summary>
        private static byte[] Literal(string dictionary, string key)
        {
            // Skips past "/Key(": the key's length plus 2 for the slash and the opening
            // parenthesis.
            int i = dictionary.IndexOf("/" + key + "(", StringComparison.Ordinal) + key.Length + 2;
            var bytes = new MemoryStream();
            // depth counts unescaped nested parentheses, so "(a(b)c)" yields the bytes of "a(b)c".
            // Only a ')' at depth 0 ends the string.
            for (int depth = 0; ; i++)
            {
                char c = dictionary[i];
                if (c == '\\')
                {
                    char e = dictionary[++i];
                    // The five letter escapes become control bytes. Any other escaped char, such
                    // as \(, \) or \\, is written as itself.
                    bytes.WriteByte((byte)(e == 'r' ? '\r' : e == 'n' ? '\n' : e == 't' ? '\t' : e == 'b' ? '\b' : e == 'f' ? '\f' : e));
                    continue;
                }
                // The post-decrement tests the old depth: at 0 the string ends, otherwise depth
                // drops by one and the ')' is kept as data.
                if (c == ')' && depth-- == 0)
                    return bytes.ToArray();
                if (c == '(')
                    depth++;
                bytes.WriteByte((byte)c);
            }
        }

        /// <summary>
        /// Uses only the first ID element, which the key algorithms take as input; the writer's hex
        /// is expected in upper case.
        /// </summary>
        private static byte[] DocumentId(string pdf) => Convert.FromHexString(Regex.Match(pdf, @"/ID\[<([0-9A-F]+)>").Groups[1].Value);

        /// <summary>
        /// RC4 is its own inverse, so this one helper both encrypts and decrypts.
        /// </summary>
        private static byte[] Rc4(byte[] key, byte[] data)
        {
            var engine = new RC4Engine();
            engine.Init(true, new KeyParameter(key));
            var result = new byte[data.Length];
            engine.ProcessBytes(data, 0, data.Length, result, 0);
            return result;
        }

        /// <summary>
        /// Per-object key: the file key, then the low three bytes of the object number
        /// little-endian (258 gives 2, 1, 0), then two zero generation bytes. AES adds "sAlT". The
        /// MD5 is cut to file-key length + 5, at most 16: a 5-byte key gives 10 bytes, and a
        /// 16-byte key gives 16.
        /// </summary>
        private static byte[] ObjectKey(byte[] fileKey, int number, bool aes)
        {
            var input = fileKey.Concat(new byte[] { (byte)number, (byte)(number >> 8), (byte)(number >> 16), 0, 0 });
            if (aes)
                input = input.Concat(Encoding.ASCII.GetBytes("sAlT"));
            return MD5.HashData(input.ToArray()).Take(Math.Min(16, fileKey.Length + 5)).ToArray();
        }

        /// <summary>
        /// The first 16 bytes are the IV and the rest is CBC ciphertext; DecryptCbc removes PKCS7
        /// padding by default.
        /// </summary>
        private static byte[] AesDecrypt(byte[] key, byte[] data)
        {
            using var aes = Aes.Create();
            aes.Key = key;
            return aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16));
        }

        /// <summary>Algorithm 2 of the standard security handler, written from the PDF reference.</summary>
        private static byte[] FileKey(string password, string encrypt, byte[] id, int keyBytes, int revision, bool encryptMetadata)
        {
            // The password is padded or cut to exactly 32 bytes.
            var pw = Encoding.Latin1.GetBytes(password).Concat(Padding).Take(32);
            int p = Integer(encrypt, "P");
            // BitConverter writes /P in the machine's byte order, which matches the little-endian
            // order the algorithm needs on little-endian hosts.
            var input = pw.Concat(Literal(encrypt, "O")).Concat(BitConverter.GetBytes(p)).Concat(id);
            // Revision 4 with unencrypted metadata adds four 0xFF bytes; leaving them out gives a
            // different key.
            if (revision >= 4 && !encryptMetadata)
                input = input.Concat(new byte[] { 255, 255, 255, 255 });
            byte[] hash = MD5.HashData(input.ToArray());
            // From revision 3, 50 more MD5 rounds run, each over only the first keyBytes bytes of
            // the previous hash.
            for (int i = 0; revision >= 3 && i < 50; i++)
                hash = MD5.HashData(hash.AsSpan(0, keyBytes));
            return hash.Take(keyBytes).ToArray();
        }

        /// <summary>Checks /U against the key (Algorithms 4 and 5) and returns the decrypted info title.</summary>
        private static string CheckRc4Family(string pdf, byte[] fileKey, int revision, bool aes)
        {
            string encrypt = EncryptDictionary(pdf);
            byte[] u = Literal(encrypt, "U");
            // Revision 2's /U is the pad encrypted with the file key.
            if (revision == 2)
            {
                Assert.Equal(Rc4(fileKey, Padding), u);
            }
            else
            {
                // Revision 3+ hashes the pad with the first ID, then applies 20 RC4 passes whose
                // key is the file key XORed with the round number 0..19. Only the first 16 bytes
                // of /U are compared, because the rest is filler.
                byte[] expected = MD5.HashData(Padding.Concat(DocumentId(pdf)).ToArray());
                for (int round = 0; round < 20; round++)
                    expected = Rc4(fileKey.Select(b => (byte)(b ^ round)).ToArray(), expected);
                Assert.Equal(expected, u.Take(16));
            }
            int info = int.Parse(Regex.Match(pdf, @"/Info (\d+) 0 R").Groups[1].Value);
            // Strings are encrypted with the key of the object that holds them, so the Info
            // object's number is used.
            byte[] key = ObjectKey(fileKey, info, aes);
            byte[] title = Literal(Body(pdf, info), "Title");
            return Encoding.ASCII.GetString(aes ? AesDecrypt(key, title) : Rc4(key, title));
        }

        /// <summary>Decrypts every Flate stream, with exactly /Length bytes, and inflates it to /DL bytes.</summary>
        private static void CheckStreams(string pdf, Func<int, byte[], byte[]> decrypt)
        {
            // Expects the whole stream dictionary on the line after "N 0 obj", with
            // /Filter/FlateDecode in it. The data starts right after "stream" and its end-of-line.
            var matches = Regex.Matches(pdf, @"\n(\d+) 0 obj\r?\n<<([^\n]*?/Filter/FlateDecode[^\n]*)>>stream\r?\n");
            Assert.NotEmpty(matches);
            foreach (Match match in matches)
            {
                int length = Integer(match.Groups[2].Value, "Length");
                int start = match.Index + match.Length;
                // After exactly /Length bytes, only line breaks may come before endstream, so
                // /Length must be exact and not just large enough.
                Assert.StartsWith("endstream", pdf.Substring(start + length).TrimStart('\r', '\n'));
                byte[] plain = decrypt(int.Parse(match.Groups[1].Value), Encoding.Latin1.GetBytes(pdf.Substring(start, length)));
                using var inflater = new ZLibStream(new MemoryStream(plain), CompressionMode.Decompress);
                var inflated = new MemoryStream();
                inflater.CopyTo(inflated);
                // /DL must equal the inflated size, which proves the decryption key and the Flate
                // data.
                Assert.Equal(Integer(match.Groups[2].Value, "DL"), inflated.Length);
            }
        }

        [Fact]
        public void Rc4AndAes128EncryptionFollowTheStandardSecurityHandler()
        {
            // Each row lists level, revision, key bytes and user password. AES_128 uses an empty
            // user password, so the file opens without one but is still encrypted because of the
            // owner password.
            foreach (var (level, revision, keyBytes, user) in new[] { (PdfEncryptionLevel.RC4_40, 2, 5, "user"), (PdfEncryptionLevel.RC4_128, 3, 16, "user"), (PdfEncryptionLevel.AES_128, 4, 16, "") })
            {
                bool aes = level == PdfEncryptionLevel.AES_128;
                string pdf = Save(o => Encrypt(o, level, user, "owner"));
                string encrypt = EncryptDictionary(pdf);
                Assert.Contains("/Filter/Standard", encrypt);
                Assert.Equal(revision, Integer(encrypt, "R"));
                // Only AES names a crypt filter (StdCF with AESV2); neither RC4 level may name
                // one.
                Assert.Equal(aes, encrypt.Contains("/CFM/AESV2") && encrypt.Contains("/StmF/StdCF"));
                Assert.DoesNotContain("Secret title", pdf);

                // The owner password recovers the padded user password, which gives the file key.
                byte[] fileKey = FileKey(user, encrypt, DocumentId(pdf), keyBytes, revision, true);
                // Algorithm 3's owner key is MD5 of the padded owner password, with 50 more
                // full-hash rounds from revision 3.
                byte[] ownerDigest = MD5.HashData(Encoding.ASCII.GetBytes("owner").Concat(Padding).Take(32).ToArray());
                for (int i = 0; revision >= 3 && i < 50; i++)
                    ownerDigest = MD5.HashData(ownerDigest);
                byte[] recovered = Literal(encrypt, "O");
                // Undoes /O by running the RC4 rounds backwards, 19 down to 0. Revision 2 has a
                // single round 0, where the XOR leaves the key unchanged.
                for (int round = revision == 2 ? 0 : 19; round >= 0; round--)
                    recovered = Rc4(ownerDigest.Take(keyBytes).Select(b => (byte)(b ^ round)).ToArray(), recovered);
                Assert.Equal(Encoding.ASCII.GetBytes(user).Concat(Padding).Take(32), recovered);

                Assert.Equal("Secret title", CheckRc4Family(pdf, fileKey, revision, aes));
                // RC4 streams use the plain per-object key, and AES streams use the salted one.
                CheckStreams(pdf, (number, data) => aes ? AesDecrypt(ObjectKey(fileKey, number, true), data) : Rc4(ObjectKey(fileKey, number, false), data));
            }
        }

        [Fact]
        public void Rc4WithPartialOptionsUsesRevision4AndLeavesMetadataOutOfTheKey()
        {
            string pdf = Save(o =>
            {
                // With no owner password and only content and embedded files encrypted, metadata
                // stays plain. That forces revision 4 with a V2 (RC4) crypt filter even at the RC4
                // level.
                var encryption = Encrypt(o, PdfEncryptionLevel.RC4_128, "user", null);
                encryption.Options = PdfEncryptionOptions.EncryptContent | PdfEncryptionOptions.EncryptEmbeddedFiles;
                encryption.Permissions = PdfUserAccessPermissions.None;
            });
            string encrypt = EncryptDictionary(pdf);
            Assert.Equal(4, Integer(encrypt, "R"));
            Assert.Contains("/EncryptMetadata false", encrypt);
            Assert.Contains("/CFM/V2", encrypt);
            // No permission gives only the bits that the reference requires to be set.
            Assert.Equal(-3904, Integer(encrypt, "P"));
            // Passing false adds the 0xFF bytes that /EncryptMetadata false requires.
            byte[] fileKey = FileKey("user", encrypt, DocumentId(pdf), 16, 4, false);
            Assert.Equal("Secret title", CheckRc4Family(pdf, fileKey, 4, false));
        }

        [Fact]
        public void Aes256EncryptionDerivesKeysFromUtf8Passwords()
        {
            // The non-ASCII letters check that revision 5 turns passwords into UTF-8 bytes rather
            // than Latin-1 bytes.
            const string user = "pässwörd";
            const string owner = "Eigentümer";
            string pdf = Save(o => Encrypt(o, PdfEncryptionLevel.AES_256, user, owner));
            string encrypt = EncryptDictionary(pdf);
            Assert.Equal(5, Integer(encrypt, "R"));
            Assert.Contains("/CFM/AESV3", encrypt);

            byte[] u = Literal(encrypt, "U"), o = Literal(encrypt, "O");
            byte[] userBytes = Encoding.UTF8.GetBytes(user), ownerBytes = Encoding.UTF8.GetBytes(owner);
            // /U is SHA-256 over the password and validation salt (bytes 32..39), followed by that
            // salt and a key salt (40..47). /O is built the same way but also hashes all 48 bytes
            // of /U.
            Assert.Equal(SHA256.HashData(userBytes.Concat(u.Skip(32).Take(8)).ToArray()), u.Take(32));
            Assert.Equal(SHA256.HashData(ownerBytes.Concat(o.Skip(32).Take(8)).Concat(u).ToArray()), o.Take(32));

            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(userBytes.Concat(u.Skip(40).Take(8)).ToArray());
            // The key salt gives an intermediate key that unwraps /UE with a zero IV and no
            // padding, which yields the 32-byte file key. /OE must give the same key through the
            // owner password.
            byte[] fileKey = aes.DecryptCbc(Literal(encrypt, "UE"), new byte[16], PaddingMode.None);
            aes.Key = SHA256.HashData(ownerBytes.Concat(o.Skip(40).Take(8)).Concat(u).ToArray());
            Assert.Equal(fileKey, aes.DecryptCbc(Literal(encrypt, "OE"), new byte[16], PaddingMode.None));

            aes.Key = fileKey;
            // /Perms is one ECB block under the file key. Its first four bytes are /P in
            // little-endian order, and bytes 8..11 must hold the marker the assertion checks.
            byte[] perms = aes.DecryptEcb(Literal(encrypt, "Perms"), PaddingMode.None);
            Assert.Equal(Integer(encrypt, "P"), BitConverter.ToInt32(perms, 0));
            Assert.Equal("Tadb", Encoding.ASCII.GetString(perms, 8, 4));

            int info = int.Parse(Regex.Match(pdf, @"/Info (\d+) 0 R").Groups[1].Value);
            Assert.Equal("Secret title", Encoding.ASCII.GetString(AesDecrypt(fileKey, Literal(Body(pdf, info), "Title"))));
            // Revision 5 uses the file key for every stream, with no per-object key.
            CheckStreams(pdf, (number, data) => AesDecrypt(fileKey, data));
        }

        /// <summary>The parser makes the encryption from the Encrypt dictionary and the first ID, and checks the password at the first object.</summary>
        private static PdfPasswordEncryption Open(PdfDictionary dictionary, byte[] id, string password)
        {
            var encryption = (PdfPasswordEncryption)PdfEncryption.Create(dictionary, new PdfLoadOptions { Password = password }, id);
            encryption.Reset();
            return encryption;
        }

        [Fact]
        public void OpeningKeepsTheUserPasswordAsOpenPasswordAndTheOwnerPasswordAsPermissionsPassword()
        {
            PdfSaveOptions options = null;
            // The options object is captured so the dictionary built by the encryption can be fed
            // back into the parser below.
            string pdf = Save(o => { options = o; Encrypt(o, PdfEncryptionLevel.RC4_128, "user", "owner"); });
            var dictionary = options.Encryption.GetDictionary();

            var byUser = Open(dictionary, DocumentId(pdf), "user");
            Assert.Equal("user", byUser.DocumentOpenPassword);
            var byOwner = Open(dictionary, DocumentId(pdf), "owner");
            // When opened with the owner password, DocumentOpenPassword comes back empty and the
            // owner password is reported as PermissionsPassword.
            Assert.Equal("", byOwner.DocumentOpenPassword);
            Assert.Equal("owner", byOwner.PermissionsPassword);
            Assert.Throws<InvalidPdfPasswordException>(() => Open(dictionary, DocumentId(pdf), "other"));
        }

        /// <summary>Revision 3 with the default Length of 40 bits, built from the PDF reference (Algorithms 2, 3 and 5).</summary>
        [Fact]
        public void Revision3FileWith40BitKeyOpensWithItsUserAndOwnerPasswords()
        {
            // A fixed 16-byte ID of 1..16, so the whole dictionary is built here without the
            // writer.
            byte[] id = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            byte[] Pad(string password) => Encoding.Latin1.GetBytes(password).Concat(Padding).Take(32).ToArray();
            byte[] Rounds(byte[] key, byte[] data)
            {
                for (int round = 0; round < 20; round++)
                    data = Rc4(key.Select(b => (byte)(b ^ round)).ToArray(), data);
                return data;
            }
            // The owner key hashes the whole digest 50 times; the file key only its first 5 bytes.
            byte[] ownerKey = MD5.HashData(Pad("owner"));
            for (int i = 0; i < 50; i++)
                ownerKey = MD5.HashData(ownerKey);
            // /O is the padded user password after 20 RC4 passes under the 5-byte owner key.
            byte[] o = Rounds(ownerKey.Take(5).ToArray(), Pad("user"));
            // The /P bytes are those of −3904, the same value written into /P below.
            byte[] fileKey = MD5.HashData(Pad("user").Concat(o).Concat(BitConverter.GetBytes(-3904)).Concat(id).ToArray());
            for (int i = 0; i < 50; i++)
                fileKey = MD5.HashData(fileKey.AsSpan(0, 5));
            // Only the first 16 bytes of /U are computed; the 16 zero bytes fill it to the
            // required 32.
            byte[] u = Rounds(fileKey.Take(5).ToArray(), MD5.HashData(Padding.Concat(id).ToArray())).Concat(new byte[16]).ToArray();
            var dictionary = PdfDictionary.Create();
            dictionary[PdfName.Filter] = PdfName.Standard;
            // There is no /Length entry, so the parser must fall back to the 40-bit default, which
            // matches the 5-byte keys used above.
            dictionary[PdfName.V] = PdfInteger.Create(2);
            dictionary[PdfName.R] = PdfInteger.Create(3);
            dictionary[PdfName.O] = PdfString.CreateFromBytes(o, PdfStringForm.Hexadecimal);
            dictionary[PdfName.U] = PdfString.CreateFromBytes(u, PdfStringForm.Hexadecimal);
            dictionary[PdfName.P] = PdfInteger.Create(-3904);

            Assert.Equal("user", Open(dictionary, id, "user").DocumentOpenPassword);
            Assert.Equal("owner", Open(dictionary, id, "owner").PermissionsPassword);
        }

        [Fact]
        public void DocumentsSavedOnSeveralThreadsAreEachEncryptedWithTheirOwnKey()
        {
            // Eight parallel iterations each save five files with their own user password. Every
            // file must decrypt with the key derived from its own password, so concurrent saves
            // must not share key state.
            System.Threading.Tasks.Parallel.For(0, 8, i =>
            {
                for (int n = 0; n < 5; n++)
                {
                    string pdf = Save(o => Encrypt(o, PdfEncryptionLevel.RC4_128, "user" + i, "owner"));
                    byte[] fileKey = FileKey("user" + i, EncryptDictionary(pdf), DocumentId(pdf), 16, 3, true);
                    Assert.Equal("Secret title", CheckRc4Family(pdf, fileKey, 3, false));
                }
            });
        }

        [Fact]
        public void EncryptedSaveWithoutIdUpdateStillWritesAnId()
        {
            // The ID is part of the key input, so an encrypted save writes a 16-byte ID even when
            // UpdateId is off.
            string pdf = Save(o => { o.UpdateId = false; Encrypt(o, PdfEncryptionLevel.AES_128, "user", "owner"); });
            Assert.Contains("/Encrypt ", pdf);
            Assert.Equal(16, DocumentId(pdf).Length);
        }

        [Fact]
        public void EncryptionLevelAndSaveVersionRules()
        {
            var options = new PdfSaveOptions();
            // AES keys of 192 bits are not offered, so setting that level throws
            // NotSupportedException.
            Assert.Throws<NotSupportedException>(() => options.SetPasswordEncryption().EncryptionLevel = new PdfEncryptionLevel(PdfEncryptionAlgorithm.AES, 192));
            Assert.Equal(PdfEncryptionLevel.AES_128, options.SetPasswordEncryption().EncryptionLevel);
            // The level shown after SetPasswordEncryption follows Version: AES_128 by default,
            // RC4_40 for PDF 1.3 and RC4_128 for PDF 1.5.
            options.Version = PdfVersion.PDF_1_3;
            Assert.Equal(PdfEncryptionLevel.RC4_40, options.SetPasswordEncryption().EncryptionLevel);
            options.Version = PdfVersion.PDF_1_5;
            Assert.Equal(PdfEncryptionLevel.RC4_128, options.SetPasswordEncryption().EncryptionLevel);

            // Without any password the document is saved unencrypted.
            string pdf = Save(o => o.SetPasswordEncryption());
            Assert.DoesNotContain("/Encrypt", pdf);
            Assert.Contains("Secret title", pdf);
        }

        private static X509Certificate2 CreateRsaCertificate(bool authority = false)
        {
            // A throwaway 2048-bit RSA key, valid from a day ago to a day ahead, so small clock
            // differences cannot make the certificate not yet valid.
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=Security Tests, O=Tests", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            if (authority)
            {
                // authority adds CA basic constraints and the CRL-sign and certificate-sign key
                // usages, which the revocation list builder needs in an issuer.
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.CrlSign | X509KeyUsageFlags.KeyCertSign, true));
            }
            return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        }

        private static string CreatePfx(X509Certificate2 certificate, string password)
        {
            // A unique temporary file name; every caller deletes the file in a finally block.
            string path = Path.Combine(Path.GetTempPath(), "security-tests-" + Guid.NewGuid().ToString("N") + ".pfx");
            File.WriteAllBytes(path, certificate.Export(X509ContentType.Pfx, password));
            return path;
        }

        /// <summary>
        /// Carries one signed save through the checks. Output still holds the saved bytes so a test
        /// can change them, SignedBytes is the content covered by the byte range and Contents is
        /// the decoded /Contents. Signer and Certificate are filled only by Sign.
        /// </summary>
        private sealed class Signed
        {
            public PdfSignatureField Field;
            public MemoryStream Output;
            public string Pdf;
            public byte[] SignedBytes;
            public byte[] Contents;
            public SignerInformation Signer;
            public Org.BouncyCastle.X509.X509Certificate Certificate;
        }

        /// <summary>Signs a new document, saves it, and checks the byte range and the CMS signature independently.</summary>
        private static Signed Sign(PdfSigner signer, Action<PdfSaveOptions> configure = null)
        {
            Signed signed = SignAndSave(field => field.Sign(signer), configure);
            // PKCS7_SHA1 embeds its content, the SHA-1 of the byte range, so the CMS is parsed on
            // its own. The other formats are detached and get the signed bytes supplied as
            // content.
            var cms = signer.SignatureFormat == PdfSignatureFormat.PKCS7_SHA1
                ? new CmsSignedData(signed.Contents)
                : new CmsSignedData(new CmsProcessableByteArray(signed.SignedBytes), signed.Contents);
            signed.Signer = cms.GetSignerInfos().GetSigners().Cast<SignerInformation>().Single();
            // Finds the signer's certificate in the CMS certificate set by its SignerID; Single
            // fails if it is missing or appears twice.
            signed.Certificate = cms.GetCertificates("Collection").GetMatches(signed.Signer.SignerID).Cast<Org.BouncyCastle.X509.X509Certificate>().Single();
            Assert.True(signed.Signer.Verify(signed.Certificate));
            return signed;
        }

        /// <summary>Signs a new document's field, saves it, and checks that the byte range covers all but /Contents.</summary>
        private static Signed SignAndSave(Action<PdfSignatureField> sign, Action<PdfSaveOptions> configure = null)
        {
            var document = new PdfDocument();
            var page = document.Pages.Add();
            var field = document.Form.Fields.AddSignature(page, 100, 500, 200, 50);
            sign(field);
            var options = new PdfSaveOptions();
            configure?.Invoke(options);
            var output = new MemoryStream();
            document.Save(output, options);
            byte[] bytes = output.ToArray();
            string pdf = Encoding.Latin1.GetString(bytes);

            // The byte range covers the whole file except the /Contents hex string, '<' to '>'.
            int[] range = Regex.Match(pdf, @"/ByteRange\[(\d+) (\d+) (\d+) (\d+)\]").Groups.Cast<Group>().Skip(1).Select(g => int.Parse(g.Value)).ToArray();
            Assert.Equal(0, range[0]);
            // The first segment runs from 0 to a and the second from b to b + c, which must reach
            // the end of the file.
            Assert.Equal(bytes.Length, range[2] + range[3]);
            Assert.Equal('<', pdf[range[1]]);
            Assert.Equal('>', pdf[range[2] - 1]);
            byte[] signedBytes = bytes.Take(range[1]).Concat(bytes.Skip(range[2])).ToArray();
            // Drops the two angle brackets. With a = 1000 and b = 9002, for example, the hex is
            // 9002 − 1000 − 2 = 8000 chars, so Contents is 4000 bytes including any zero padding.
            byte[] contents = Convert.FromHexString(pdf.Substring(range[1] + 1, range[2] - range[1] - 2));
            return new Signed { Field = field, Output = output, Pdf = pdf, SignedBytes = signedBytes, Contents = contents };
        }

        [Fact]
        public void SignWithPfxWritesDetachedPkcs7OverTheByteRange()
        {
            using var certificate = CreateRsaCertificate();
            string pfx = CreatePfx(certificate, "pfx password");
            try
            {
                // Revocation data goes into the adbe-revocationInfoArchival signed attribute, and
                // the extra certificates go beside the signer's.
                using var issuer = CreateRsaCertificate(true);
                byte[] crl = new CertificateRevocationListBuilder().Build(issuer, 1, DateTimeOffset.UtcNow.AddDays(1), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var signer = new PdfSigner(pfx, "pfx password") { Reason = "Approval", HashAlgorithm = PdfHashAlgorithm.SHA512 };
                signer.ValidationInfo = new PdfSignatureValidationInfo(new[] { new PdfCertificate(issuer) }, new[] { new PdfCertificateRevocationList(crl) }, null);
                Signed signed = Sign(signer);
                Assert.Contains("/SubFilter/adbe.pkcs7.detached", signed.Pdf);
                // Reads the signed attribute with that identifier and takes the first CRL from its
                // revocation values.
                var archival = signed.Signer.SignedAttributes[new Org.BouncyCastle.Asn1.DerObjectIdentifier("1.2.840.113583.1.1.8")];
                Assert.Equal(crl, Org.BouncyCastle.Asn1.Esf.RevocationValues.GetInstance(archival.AttrValues[0]).GetCrlVals().Single().GetEncoded());
                // The issuer certificate shows up as hex in the file because it sits in the CMS
                // certificate set inside /Contents.
                Assert.Contains(Convert.ToHexString(issuer.RawData), signed.Pdf);
                Assert.Contains("/Reason(Approval)", signed.Pdf);
                Assert.Equal(certificate.RawData, signed.Certificate.GetEncoded());
                Assert.Equal("2.16.840.1.101.3.4.2.3", signed.Signer.DigestAlgOid);
                // The in-memory signature reads the saved bytes back through its byte range.
                Assert.Equal(SHA512.HashData(signed.SignedBytes), signed.Field.Value.ComputeHash(PdfHashAlgorithm.SHA512));
                Assert.Equal(certificate.RawData, signed.Field.Value.Content.SignerCertificate.GetRawData());
            }
            finally
            {
                // Deletes the temporary PFX even when an assertion fails.
                File.Delete(pfx);
            }
        }

        [Fact]
        public void CadesSignatureWithEcdsaCertificateCarriesSignedAttributes()
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            using var certificate = new CertificateRequest("CN=EC Signer", key, HashAlgorithmName.SHA256).CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            var signer = new PdfSigner(certificate) { SignatureFormat = PdfSignatureFormat.CAdES, SignatureLevel = PdfSignatureLevel.PAdES_B_B };
            // PSS is an RSA padding, so setting it on a signer with an EC key throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => signer.RSASignaturePadding = PdfRSASignaturePadding.Pss);
            Signed signed = Sign(signer);
            Assert.Contains("/SubFilter/ETSI.CAdES.detached", signed.Pdf);
            var attributes = signed.Signer.SignedAttributes;
            Assert.NotNull(attributes[Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.IdAASigningCertificateV2]);
            Assert.NotNull(attributes[Org.BouncyCastle.Asn1.Cms.CmsAttributes.SigningTime]);
            var digest = (Org.BouncyCastle.Asn1.Asn1OctetString)attributes[Org.BouncyCastle.Asn1.Cms.CmsAttributes.MessageDigest].AttrValues[0];
            // HashAlgorithm is left unset here, and the message-digest attribute equals the
            // SHA-256 of the byte range.
            Assert.Equal(SHA256.HashData(signed.SignedBytes), digest.GetOctets());
        }

        [Fact]
        public void Pkcs7Sha1SignatureValidatesInMemoryAndDetectsChanges()
        {
            using var certificate = CreateRsaCertificate();
            var signer = new PdfSigner(certificate) { SignatureFormat = PdfSignatureFormat.PKCS7_SHA1, HashAlgorithm = PdfHashAlgorithm.SHA1 };
            Signed signed = Sign(signer);
            // In this format the signed content is the SHA-1 digest of the byte range, not the
            // bytes themselves.
            Assert.Equal(SHA1.HashData(signed.SignedBytes), new CmsSignedData(signed.Field.Value.Content.GetRawData()).SignedContent.GetContent());
            Assert.True(signed.Field.Value.Validate().IsValid);
            // GetBuffer changes the saved bytes in place. Validate reads them again through the
            // byte range, so flipping one bit near the start of the file makes it fail.
            signed.Output.GetBuffer()[20] ^= 1;
            Assert.False(signed.Field.Value.Validate().IsValid);
        }

        [Fact]
        public void SigningASignedFieldAgainReplacesContentsInTheSavedBytes()
        {
            using var first = CreateRsaCertificate();
            using var second = CreateRsaCertificate();
            var document = new PdfDocument();
            var field = document.Form.Fields.AddSignature(document.Pages.Add(), 100, 500, 200, 50);
            field.Sign(new PdfSigner(first) { SignatureFormat = PdfSignatureFormat.PKCS7_SHA1, HashAlgorithm = PdfHashAlgorithm.SHA1 });
            var output = new MemoryStream();
            document.Save(output, new PdfSaveOptions { CloseInput = false });
            int reserved = field.Value.ContentsLength;
            string before = Encoding.Latin1.GetString(output.ToArray());
            var range = Regex.Match(before, @"/ByteRange\[0 (\d+) (\d+) ");
            // ContentsLength counts bytes and the range gap counts hex chars plus the two angle
            // brackets, so gap − 2 = 2 × bytes.
            Assert.Equal(int.Parse(range.Groups[2].Value) - int.Parse(range.Groups[1].Value) - 2, reserved * 2);

            // The value keeps the whole reserved space, so the new signature fits in it again.
            field.Sign(new PdfSigner(second) { SignatureFormat = PdfSignatureFormat.PKCS7_SHA1, HashAlgorithm = PdfHashAlgorithm.SHA1 });
            string after = Encoding.Latin1.GetString(output.ToArray());
            Assert.Equal(reserved, field.Value.ContentsLength);
            // Signing again rewrites /Contents in place, so the file length does not change.
            Assert.Equal(before.Length, after.Length);
            Assert.Contains(Convert.ToHexString(second.RawData), after);
            Assert.Equal(second.RawData, field.Value.Content.SignerCertificate.GetRawData());
            Assert.True(field.Value.Validate().IsValid);
        }

        [Fact]
        public void SigningAnEncryptedDocumentLeavesOnlyContentsUnencrypted()
        {
            using var certificate = CreateRsaCertificate();
            foreach (var level in new[] { PdfEncryptionLevel.RC4_128, PdfEncryptionLevel.AES_256 })
            {
                Signed signed = Sign(new PdfSigner(certificate) { Reason = "Approval" }, o => Encrypt(o, level, "user", "owner"));
                // The reason string and a literal string ending with the certificate's subject
                // name are encrypted, while Sign still finds and verifies the plain hex /Contents.
                Assert.DoesNotContain("/Reason(Approval)", signed.Pdf);
                Assert.DoesNotContain("Security Tests)", signed.Pdf);
            }
        }

        [Fact]
        public void SigningRefusesWhatItCannotDo()
        {
            using var certificate = CreateRsaCertificate();
            using var publicOnly = new X509Certificate2(certificate.RawData);
            // A certificate without a private key cannot sign and is refused with
            // InvalidOperationException. A string that is not a certificate is refused with
            // ArgumentException.
            Assert.Throws<InvalidOperationException>(() => new PdfDigitalId(publicOnly));
            Assert.Throws<ArgumentException>(() => new PdfDigitalId("not a certificate"));

            var document = new PdfDocument();
            var page = document.Pages.Add();
            var first = document.Form.Fields.AddSignature(page, 10, 10, 100, 50);
            document.Form.Fields.AddSignature(page, 10, 100, 100, 50);
            // A certifying signature needs to be the only signature field.
            Assert.Throws<InvalidOperationException>(() => first.Sign(new PdfSigner(certificate) { AuthorPermission = PdfUserAccessPermissions.FillForm }));
            first.Sign(new PdfSigner(certificate));
            // A second signature must wait until the first one is saved.
            Assert.Throws<InvalidOperationException>(() => first.Sign(new PdfSigner(certificate)));

            // PAdES levels need CAdES, and from B-T on a timestamper.
            var signer = new PdfSigner(certificate);
            Assert.Throws<InvalidOperationException>(() => signer.SignatureLevel = PdfSignatureLevel.PAdES_B_B);
            signer.SignatureFormat = PdfSignatureFormat.CAdES;
            Assert.Throws<InvalidOperationException>(() => signer.SignatureLevel = PdfSignatureLevel.PAdES_B_T);
            Assert.Throws<InvalidOperationException>(() => signer.SignatureFormat = PdfSignatureFormat.PKCS1);
        }

        [Fact]
        public void SecurityStoreWritesValidationDataIntoTheDss()
        {
            using var authority = CreateRsaCertificate(true);
            byte[] crl = new CertificateRevocationListBuilder().Build(authority, 1, DateTimeOffset.UtcNow.AddDays(1), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var info = new PdfSignatureValidationInfo(new[] { new PdfCertificate(authority) }, new[] { new PdfCertificateRevocationList(crl) }, null);
            string pdf = Save(o => { }, document =>
            {
                // Certificates are kept once; revocation lists are not compared.
                document.SecurityStore.AddValidationInfo(info);
                document.SecurityStore.AddValidationInfo(info);
            });
            var dss = Regex.Match(pdf, @"/DSS<<([^>]*)>>").Groups[1].Value;
            // Counts " R" references inside the /CRLs array; two means the duplicate CRL was kept.
            Assert.Equal(2, Regex.Matches(Regex.Match(dss, @"/CRLs\[([^\]]*)\]").Value, " R").Count);
            int certificate = int.Parse(Regex.Match(dss, @"/Certs\[(\d+) 0 R\]").Groups[1].Value);
            // The certificate stream's dictionary must sit on one line ending with /Length. The
            // data is inflated without decryption, since this document is not encrypted.
            var stream = Regex.Match(pdf, "\n" + certificate + @" 0 obj\r?\n<<[^\n]*/Length (\d+)>>stream\r?\n");
            using var inflater = new ZLibStream(new MemoryStream(Encoding.Latin1.GetBytes(pdf.Substring(stream.Index + stream.Length, int.Parse(stream.Groups[1].Value)))), CompressionMode.Decompress);
            var data = new MemoryStream();
            inflater.CopyTo(data);
            Assert.Equal(authority.RawData, data.ToArray());
        }

        private static string FreeLocalAddress(out int port)
        {
            // Port 0 lets the OS pick a free loopback port; the probe is stopped at once so the
            // stub server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        /// <summary>Time stamps come from the local time-stamp server in stubs/TimestampServer.</summary>
        [Fact]
        public void CadesSignatureAtLevelBTCarriesATimestampOfItsSignatureValue()
        {
            // Creating the timestamper sends nothing; its first request goes out during signing,
            // after the server below is running.
            var timestamper = new PdfTimestamper(FreeLocalAddress(out int port));
            using var server = Stubs.TimestampServer.Start(port);
            using var certificate = CreateRsaCertificate();
            Signed signed = Sign(new PdfSigner(certificate) { SignatureFormat = PdfSignatureFormat.CAdES, Timestamper = timestamper, SignatureLevel = PdfSignatureLevel.PAdES_B_T });
            var attribute = signed.Signer.UnsignedAttributes[Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.IdAASignatureTimeStampToken];
            var token = new TimeStampToken(new CmsSignedData(attribute.AttrValues[0].GetDerEncoded()));
            // The timestamper's hash is left unset, and the token's imprint equals the SHA-512 of
            // the signature value.
            byte[] signatureHash = SHA512.HashData(signed.Signer.GetSignature());
            Assert.Equal(signatureHash, token.TimeStampInfo.GetMessageImprintDigest());
            // The signature read back from the saved bytes finds the same token.
            Assert.Equal(signatureHash, signed.Field.Value.Content.TimestampToken.GetHash(out _));
        }

        [Fact]
        public void DocumentTimestampHoldsATokenForTheByteRange()
        {
            var timestamper = new PdfTimestamper(FreeLocalAddress(out int port)) { HashAlgorithm = PdfHashAlgorithm.SHA256 };
            using var server = Stubs.TimestampServer.Start(port);
            Signed signed = SignAndSave(field => field.Timestamp(timestamper));
            Assert.Contains("/SubFilter/ETSI.RFC3161", signed.Pdf);
            // A document timestamp's /Contents is the token itself, and its imprint covers the
            // byte range with the SHA-256 set above.
            var token = new TimeStampToken(new CmsSignedData(signed.Contents));
            Assert.Equal(SHA256.HashData(signed.SignedBytes), token.TimeStampInfo.GetMessageImprintDigest());
        }

        [Fact]
        public void TimestamperFailsWhenNoServerAnswersOrTheServerRejects()
        {
            var timestamper = new PdfTimestamper(FreeLocalAddress(out int port));
            // Nothing listens on the port yet, so the request fails; the HttpRequestException
            // arrives wrapped in an AggregateException.
            var unanswered = Assert.Throws<AggregateException>(() => timestamper.GetTimestampToken(new MemoryStream(new byte[] { 1 })));
            Assert.IsType<HttpRequestException>(unanswered.InnerException);

            // The server refuses MD5 imprints with a rejection reply (PKI status 2), which carries no token.
            using var server = Stubs.TimestampServer.Start(port);
            timestamper.HashAlgorithm = PdfHashAlgorithm.MD5;
            var rejected = Assert.Throws<InvalidOperationException>(() => timestamper.GetTimestampToken(new MemoryStream(new byte[] { 1 })));
            Assert.Contains("Status: 2", rejected.Message);
        }

        /// <summary>
        /// The server asks for a client certificate and notes whether one comes; its own certificate
        /// is not trusted, so the request fails after the handshake.
        /// </summary>
        [Fact]
        public void TimestamperOffersItsClientIdAsTlsClientCertificate()
        {
            using var serverCertificate = CreateRsaCertificate();
            using var clientCertificate = CreateRsaCertificate();
            string pfx = CreatePfx(clientCertificate, "pfx password");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Set by the server's validation callback during the handshake; it is true only if the
            // client sent a certificate.
            bool presented = false;
            var server = System.Threading.Tasks.Task.Run(() =>
            {
                using var connection = listener.AcceptTcpClient();
                using var tls = new System.Net.Security.SslStream(connection.GetStream(), false, (sender, certificate, chain, errors) => presented = certificate != null);
                try
                {
                    // The true argument makes the server ask for a client certificate. The
                    // handshake then fails on the client side because the client does not trust
                    // the server's self-signed certificate, so the exception is swallowed here.
                    tls.AuthenticateAsServer(serverCertificate, true, false);
                }
                catch (Exception)
                {
                }
            });
            try
            {
                var timestamper = new PdfTimestamper("https://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/") { ClientId = new PdfDigitalId(pfx, "pfx password") };
                // The request must fail; the test only cares what reached the server before it
                // did.
                Assert.ThrowsAny<Exception>(() => timestamper.GetTimestampToken(new MemoryStream(new byte[] { 1 })));
                // Waits for the server task so presented is settled before it is read.
                server.Wait();
                Assert.True(presented);
            }
            finally
            {
                listener.Stop();
                File.Delete(pfx);
            }
        }

        /// <summary>
        /// setenv from libc changes the native process environment, so the natively loaded SoftHSM
        /// library reads SOFTHSM2_CONF.
        /// </summary>
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        /// <summary>Signs with keys on a SoftHSM token (Debian package softhsm2) that the test fills itself.</summary>
        [Fact]
        public void Pkcs11TokenSignsWithRsaAndEcdsaKeys()
        {
            const string library = "/usr/lib/softhsm/libsofthsm2.so";
            string directory = Path.Combine(Path.GetTempPath(), "security-tests-hsm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(directory, "tokens"));
            // Points SoftHSM at a token directory under the temporary folder, so the test creates
            // its own token and never touches system tokens.
            File.WriteAllText(Path.Combine(directory, "softhsm2.conf"), "directories.tokendir = " + Path.Combine(directory, "tokens") + "\n");
            setenv("SOFTHSM2_CONF", Path.Combine(directory, "softhsm2.conf"), 1);
            // The module's type sets up how Pkcs11Interop finds libdl, which the setup below uses too.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(PdfPkcs11Module).TypeHandle);
            try
            {
                using var rsa = RSA.Create(2048);
                using var rsaCertificate = new CertificateRequest("CN=Token RSA", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
                using var ec = ECDsa.Create(ECCurve.NamedCurves.nistP256);
                using var ecCertificate = new CertificateRequest("CN=Token EC", ec, HashAlgorithmName.SHA256).CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
                var factories = new Pkcs11InteropFactories();
                // Fills the token through Pkcs11Interop directly, then disposes that handle before
                // the library opens the module itself.
                using (var setup = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, library, AppType.MultiThreaded))
                {
                    // The token is set up with security-officer PIN 5678 and then looked up again
                    // by its label.
                    setup.GetSlotList(SlotsType.WithTokenPresent)[0].InitToken("5678", "SecurityTests");
                    using var session = setup.GetSlotList(SlotsType.WithTokenPresent).First(s => s.GetTokenInfo().Label.Trim() == "SecurityTests").OpenSession(SessionType.ReadWrite);
                    // The security officer sets the user PIN; the user then logs in, which is
                    // needed to create private objects.
                    session.Login(CKU.CKU_SO, "5678");
                    session.InitPin("1234");
                    session.Logout();
                    session.Login(CKU.CKU_USER, "1234");
                    var a = session.Factories.ObjectAttributeFactory;
                    void Add(X509Certificate2 certificate, byte id, CKK type, params IObjectAttribute[] key)
                    {
                        session.CreateObject(new List<IObjectAttribute> { a.Create(CKA.CKA_CLASS, CKO.CKO_CERTIFICATE), a.Create(CKA.CKA_CERTIFICATE_TYPE, CKC.CKC_X_509),
                            a.Create(CKA.CKA_TOKEN, true), a.Create(CKA.CKA_ID, new[] { id }), a.Create(CKA.CKA_VALUE, certificate.RawData), a.Create(CKA.CKA_SUBJECT, certificate.SubjectName.RawData) });
                        session.CreateObject(new List<IObjectAttribute> { a.Create(CKA.CKA_CLASS, CKO.CKO_PRIVATE_KEY), a.Create(CKA.CKA_KEY_TYPE, type),
                            a.Create(CKA.CKA_TOKEN, true), a.Create(CKA.CKA_PRIVATE, true), a.Create(CKA.CKA_SIGN, true), a.Create(CKA.CKA_ID, new[] { id }) }.Concat(key).ToList());
                    }
                    var r = rsa.ExportParameters(true);
                    // The key also allows hash-and-sign, which would hash the digest a second time.
                    Add(rsaCertificate, 1, CKK.CKK_RSA, a.Create(CKA.CKA_MODULUS, r.Modulus), a.Create(CKA.CKA_PUBLIC_EXPONENT, r.Exponent), a.Create(CKA.CKA_PRIVATE_EXPONENT, r.D),
                        a.Create(CKA.CKA_PRIME_1, r.P), a.Create(CKA.CKA_PRIME_2, r.Q), a.Create(CKA.CKA_EXPONENT_1, r.DP), a.Create(CKA.CKA_EXPONENT_2, r.DQ), a.Create(CKA.CKA_COEFFICIENT, r.InverseQ),
                        a.Create(CKA.CKA_ALLOWED_MECHANISMS, new List<CKM> { CKM.CKM_SHA256_RSA_PKCS, CKM.CKM_RSA_PKCS, CKM.CKM_RSA_PKCS_PSS }));
                    // For an EC private key, CKA_VALUE holds the private scalar D; the curve
                    // parameters are the DER bytes given.
                    Add(ecCertificate, 2, CKK.CKK_EC, a.Create(CKA.CKA_EC_PARAMS, Convert.FromHexString("06082A8648CE3D030107")), a.Create(CKA.CKA_VALUE, ec.ExportParameters(true).D));
                }

                var module = new PdfPkcs11Module(library);
                try
                {
                    var token = module.Tokens.Single(t => t.TokenLabel.Trim() == "SecurityTests");
                    token.Login("1234");
                    // Keyed by subject common name, so each key's ID is reached by its
                    // certificate's CN.
                    var ids = token.DigitalIds.ToDictionary(id => id.Certificate.SubjectCommonName);
                    Assert.Equal("01", ids["Token RSA"].Id);
                    Assert.Equal(rsaCertificate.RawData, Sign(new PdfSigner(ids["Token RSA"])).Certificate.GetEncoded());
                    // With CAdES and PSS requested, the signature read back reports PSS padding.
                    Assert.Equal(PdfRSASignaturePadding.Pss, Sign(new PdfSigner(ids["Token RSA"]) { RSASignaturePadding = PdfRSASignaturePadding.Pss, SignatureFormat = PdfSignatureFormat.CAdES }).Field.Value.Content.RSASignaturePadding);
                    Assert.Equal(ecCertificate.RawData, Sign(new PdfSigner(ids["Token EC"])).Certificate.GetEncoded());
                }
                finally
                {
                    // Closes the module even if signing fails, before the token directory is
                    // deleted.
                    module.Close();
                }
            }
            finally
            {
                // Removes the temporary token store and config along with all created keys.
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void VisibleSignatureShowsTheDistinguishedName()
        {
            using var certificate = CreateRsaCertificate();
            Signed signed = SignAndSave(field => field.Sign(new PdfSigner(certificate) { DistinguishedName = "CN=Security Tests, O=Tests" }));

            // The signature layer is a form XObject. Its decoded content must show the
            // distinguished name with the "DN: " prefix.
            var layer = (SautinSoft.Pdf.Objects.PdfDictionary)signed.Field.Appearance.SignatureLayer.GetCollection();
            using var content = layer.Stream.Open(SautinSoft.Pdf.Objects.PdfStreamDataMode.Read, SautinSoft.Pdf.Objects.PdfStreamDataState.Decoded);
            var decoded = new MemoryStream();
            content.CopyTo(decoded);
            Assert.Contains("(DN: CN=Security Tests, O=Tests)", Encoding.Latin1.GetString(decoded.ToArray()));
        }
    }
}
