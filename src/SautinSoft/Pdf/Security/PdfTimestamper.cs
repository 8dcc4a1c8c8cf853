using System;
using System.IO;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Linq;
using System.Reflection;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509.Store;

namespace SautinSoft.Pdf.Security
{
    /// <summary>
    /// Represents creation of timestamps in RFC 3161 compatible mode.
    /// </summary>
	public class PdfTimestamper
	{
        private readonly string address;
        private string applicationName;
        private string applicationVersion;
        private PdfDigitalId clientId;
        private PdfHashAlgorithm hashAlgorithm;
        private string password;
        private IWebProxy proxyServer;
        private string username;

        // Creation of Timestamp in RFC 3161 compatible mode. 
        public PdfTimestamper(string address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("Timestamp Address must not be null.");
            }

            this.address = address;            
            // Defaults are the name and version of the assembly containing PdfDocument, with
            // SHA-512 as the hash.
            var assembly = typeof(PdfDocument).Assembly;
            this.ApplicationName = assembly.GetName().Name;
            var name = assembly.GetName().Version;            
            // The assembly version may be null, leaving ApplicationVersion null.
            this.ApplicationVersion = name?.ToString();
            this.HashAlgorithm = PdfHashAlgorithm.SHA512;
        }

        /// <summary>
        /// Gets the address of the timestamp service.
        /// </summary>
        /// <value></value>
        public string Address => address;

        /// <summary>
        /// Gets or sets the name of the timestamper application.
        /// </summary>
        /// <value></value>
        public string ApplicationName
        {
            get
            {
                return this.applicationName;
            }
            set
            {
                this.applicationName = value;
            }
        }

        /// <summary>
        /// Gets or sets the version of the timestamper application.
        /// </summary>
        /// <value></value>
        public string ApplicationVersion
        {
            get
            {
                return this.applicationVersion;
            }
            set
            {
                this.applicationVersion = value;
            }
        }

        /// <summary>
        /// Gets or sets the identifier of the TLS client certificate.
        /// </summary>
        /// <value></value>
        public PdfDigitalId ClientId
        {
            get
            {
                return this.clientId;
            }
            set
            {
                this.clientId = value;
            }
        }

        /// <summary>
        /// Gets or sets the hash algorithm used for timestamping.
        /// </summary>
        /// <value></value>
        public PdfHashAlgorithm HashAlgorithm
        {
            get
            {
                return this.hashAlgorithm;
            }
            set
            {
                this.hashAlgorithm = value;
            }
        }

        /// <summary>
        /// Gets or sets the password used to connect to the timestamp server.
        /// </summary>
        /// <value></value>
        public string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                this.password = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="IWebProxy">IWebProxy</see> used to connect to the timestamp 
        /// service.
        /// </summary>
        /// <value></value>
        public IWebProxy Proxy
        {
            get
            {
                return this.proxyServer;
            }
            set
            {
                this.proxyServer = value;
            }
        }

        /// <summary>
		/// Gets or sets the username used to connect to the timestamp server.
		/// </summary>
        /// <value></value>
		public string Username
        {
            get
            {
                return this.username;
            }
            set
            {
                this.username = value;
            }
        }

        internal int EstimateSignatureSize()
        {
            // This makes a real request to the server. The token size does not depend on content
            // length because only the hash is sent. For example, a 4000-byte token gives 4050.
            return GetTimestampToken(new MemoryStream(new byte[] { 1 })).Length + 50;
        }

        /// <summary>
        /// Gets a timestamp token response for a data stream.
        /// </summary>
        /// <param name="content">The data stream that will be timestamped.</param>
        /// <returns>Timestamp token response.</returns>
        public byte[] GetTimestampToken(Stream content)
        {
            // Creation of Timestamp in RFC 3161 compatible mode. 
            var hash = HashAlgorithmMapper.GetDigestBytes(HashAlgorithmMapper.ComputeDigest(content, HashAlgorithm));
            var tsqGenerator = new TimeStampRequestGenerator();
            // Asks the TSA to include its certificate. Without it the signer lookup below finds
            // nothing and throws.
            tsqGenerator.SetCertReq(true);
            // Relies on the enum name, such as SHA512, being a digest name BouncyCastle's
            // DigestUtilities knows.
            var tsRequest = tsqGenerator.Generate(DigestUtilities.GetObjectIdentifier(HashAlgorithm.ToString()), hash);

            var clientHandler = new HttpClientHandler();
            clientHandler.Proxy = Proxy;
            // With no proxy set, UseProxy is false, so the handler does not fall back to the
            // system default proxy.
            clientHandler.UseProxy = Proxy != null;
            // The credentials are offered only when the server issues an authentication challenge.
            clientHandler.Credentials = new NetworkCredential(Username, Password);
            // use a TLS client certificate if required by the TSA service   
            if (ClientId != null)
            {
                clientHandler.ClientCertificates.Add(ClientId.GetCertificateWithPrivateKey());
            }
            using (var client = new HttpClient(clientHandler))
            {
                var request = new HttpRequestMessage(HttpMethod.Post, this.Address);
                request.Content = new ByteArrayContent(tsRequest.GetEncoded());
                request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/timestamp-query");
                // Blocks the calling thread until the server answers.
                var response = client.SendAsync(request).Result;
                if (!response.IsSuccessStatusCode)
                    throw new InvalidOperationException($"Invalid response from Timestamp-Server.\nError: {response.ReasonPhrase}");

                if (!response.Content.Headers.TryGetValues("Content-Type", out var contentTypes) || contentTypes.Count() == 0)
                    throw new InvalidOperationException("Missing Content-Type header in reponse.");

                // StartsWith also accepts a type followed by parameters such as a charset.
                if (!contentTypes.First().StartsWith("application/timestamp-reply"))
                    throw new InvalidOperationException($"Invalid Content-Type. Expected: 'application/timestamp-reply', actual: '{contentTypes.First()}'.");

                var responseBytes = response.Content.ReadAsByteArrayAsync().Result;

                if (responseBytes.Length == 0)
                {
                    throw new InvalidOperationException("Invalid response from Timestamp-Server.\nMessage body is empty.");
                }

                //
                // Handle the timestamp response
                // 
                var timeStampResponse = new TimeStampResponse(responseBytes);
                // Checks that the response matches the request, such as the message imprint, and
                // throws when it does not.
                timeStampResponse.Validate(tsRequest);
                // Only PKIStatus 0 (granted) is accepted. A status of 1 (grantedWithMods) is
                // rejected as well.
                if (timeStampResponse.Status != 0)
                    throw new InvalidOperationException($"Invalid TSA response. Status: {timeStampResponse.Status} is not granted.");
                var timeStampToken = timeStampResponse.TimeStampToken;
                // Empty when the TSA left its own certificate out of the token.
                var certificates = timeStampToken.GetCertificates("Collection").GetMatches(timeStampToken.SignerID);
                var certificateObj = System.Linq.Enumerable.Cast<Org.BouncyCastle.X509.X509Certificate>(certificates).FirstOrDefault();
                if (certificateObj == null)
                    throw new InvalidOperationException("TSA response certificate is null.");

                // Only the token's encoding is returned, not the surrounding response with its
                // status.
                return timeStampToken.GetEncoded();
            }
        }
    }
}
