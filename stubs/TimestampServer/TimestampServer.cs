// Stand-in for an RFC 3161 time-stamp authority, for tests and local runs. It is not part of the
// library. It listens on http://127.0.0.1:PORT/ and answers each POST of a time-stamp query with a
// time-stamp reply that BouncyCastle builds over the request's own message imprint, signed by a
// key and a self-signed time-stamping certificate that it makes when it starts.
//
//   dotnet run --project stubs/TimestampServer -- PORT
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Org.BouncyCastle.Asn1.Cmp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;

namespace Stubs
{
    /// <summary>
    /// A local time-stamp server: one listener that answers one request at a time, one key, and a
    /// serial number that rises with each reply.
    /// </summary>
    public sealed class TimestampServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly TimeStampResponseGenerator responseGenerator;
        private long serialNumber;

        private TimestampServer(int port)
        {
            var keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair key = keyGenerator.GenerateKeyPair();

            var name = new X509Name("CN=Timestamp Server Stub");
            var certificateGenerator = new X509V3CertificateGenerator();
            certificateGenerator.SetSerialNumber(BigInteger.One);
            certificateGenerator.SetIssuerDN(name);
            certificateGenerator.SetSubjectDN(name);
            certificateGenerator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certificateGenerator.SetNotAfter(DateTime.UtcNow.AddYears(1));
            certificateGenerator.SetPublicKey(key.Public);
            // RFC 3161 asks for this extension, critical and with time stamping as its only purpose.
            certificateGenerator.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(KeyPurposeID.IdKPTimeStamping));
            X509Certificate certificate = certificateGenerator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", key.Private));

            // anyPolicy stands for this server's policy. The certificate goes into a token only when
            // the request asks for it.
            var tokenGenerator = new TimeStampTokenGenerator(key.Private, certificate, TspAlgorithms.Sha256, "2.5.29.32.0");
            tokenGenerator.SetCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new[] { certificate })));
            // Every digest that RFC 3161 clients use but MD5, which is no longer safe to stamp.
            IList accepted = TspAlgorithms.Allowed.Cast<string>().Where(oid => oid != TspAlgorithms.MD5).ToList();
            responseGenerator = new TimeStampResponseGenerator(tokenGenerator, accepted);

            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        /// <summary>Starts a server on http://127.0.0.1:<paramref name="port"/>/; dispose it to stop.</summary>
        public static TimestampServer Start(int port) => new TimestampServer(port);

        public static void Main(string[] args)
        {
            using (Start(int.Parse(args[0])))
            {
                Console.WriteLine("Time-stamp server on http://127.0.0.1:" + args[0] + "/; press Enter to stop.");
                Console.ReadLine();
            }
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception exception) when (exception is HttpListenerException || exception is ObjectDisposedException || exception is InvalidOperationException)
                {
                    return;
                }
                using (HttpListenerResponse response = context.Response)
                {
                    if (context.Request.HttpMethod != "POST")
                    {
                        response.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
                        continue;
                    }
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    byte[] reply = Reply(body.ToArray()).GetEncoded();
                    response.ContentType = "application/timestamp-reply";
                    response.ContentLength64 = reply.Length;
                    response.OutputStream.Write(reply, 0, reply.Length);
                }
            }
        }

        private TimeStampResponse Reply(byte[] body)
        {
            TimeStampRequest request;
            try
            {
                request = new TimeStampRequest(body);
            }
            catch (Exception)
            {
                return responseGenerator.GenerateFailResponse(PkiStatus.Rejection, PkiFailureInfo.BadDataFormat, "not a time-stamp request");
            }
            // A request that the accepted digests or its own fields refuse gets a rejection reply
            // from the generator.
            return responseGenerator.Generate(request, BigInteger.ValueOf(++serialNumber), DateTime.UtcNow);
        }

        public void Dispose() => listener.Close();
    }
}
