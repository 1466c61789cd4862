/*
 * Provides the HTTP transport that proxies derive from: one lazily created WebClient, a base URL
 * and an AuthKey token. Execute issues GETs, while Send, SendData and Save POST a JSON body. Each
 * adds the AuthKey header once, joins the base URL to the relative segment, and decodes the reply.
 * The token is the configured auth key joined to the current date, TripleDES-encrypted and
 * Base64-encoded in the constructor. Dispose releases a created WebClient, after which Client()
 * throws.
 */
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace SelfService.APIWrapper
{
    public abstract class ProxyBaseWrapper : IDisposable
    {
        /// <summary>
        /// Created on first use by Client(); Dispose sets it to null, which Client() treats as
        /// disposed.
        /// </summary>
        private Lazy<WebClient> _lazyClient;
        /// <summary>
        /// Computed once in the parameterless constructor and reused for every request from this
        /// instance.
        /// </summary>
        private readonly string _tokenvalue;

        private readonly string _baseUrl;
        /// <summary>
        /// The encryptionkey setting's UTF-8 bytes become the TripleDES key, so they must number 16
        /// or 24, or the Key setter throws. PKCS7 pads to 8-byte blocks, so a 20-byte input becomes
        /// 24 bytes and then 32 Base64 characters.
        /// </summary>
        private string Encrypt(string input)
        {
            byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(input);
            var tdes = new TripleDESCryptoServiceProvider()
            {
                Key = UTF8Encoding.UTF8.GetBytes(ConfigurationSettings.AppSettings["encryptionkey"]),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };
            ICryptoTransform cTransform = tdes.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();

            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// Reverses Encrypt with the same key and settings; malformed Base64 input throws
        /// FormatException.
        /// </summary>
        private string Decrypt(string input)
        {

            byte[] toDecryptArray = Convert.FromBase64String(input);
            var tdes = new TripleDESCryptoServiceProvider()
            {
                Key = UTF8Encoding.UTF8.GetBytes(ConfigurationSettings.AppSettings["encryptionkey"]),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };
            ICryptoTransform cTransform = tdes.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
            tdes.Clear();
            return UTF8Encoding.UTF8.GetString(resultArray);


        }


        protected ProxyBaseWrapper()
        {
            // Both settings are process-wide on ServicePointManager, so each construction
            // overwrites them for every connection; the callback accepts a certificate only when
            // validation reported no errors.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            // The date uses the local clock in MM-dd-yyyy form, so the token text changes at local
            // midnight.
            _tokenvalue = Encrypt(ConfigurationSettings.AppSettings["authkey"] + "_" + DateTime.Now.ToString("MM-dd-yyyy"));
            // Trimming slashes lets requests join base and segment with exactly one '/'.
            _baseUrl = ConfigurationSettings.AppSettings["webapibaseurl"].Trim('/');

            _lazyClient = new Lazy<WebClient>(() => new WebClient());
        }

        protected ProxyBaseWrapper(string baseUrl)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            _baseUrl = baseUrl.Trim('/');

            _lazyClient = new Lazy<WebClient>(() => new WebClient());
        }


        protected WebClient Client()
        {
            if (_lazyClient == null)
            {
                throw new ObjectDisposedException("WebClient has been disposed");
            }
            return _lazyClient.Value;
        }

        /// <summary>
        /// The header check keeps a reused client from getting a second AuthKey value. The URL is
        /// the trimmed base, one '/', and the segment without leading slashes, so a base ending
        /// 'api/' and a segment '/x' give 'api/x'.
        /// </summary>
        protected T Execute<T>(string urlSegment)
        {
            if (Client().Headers.Get("AuthKey") == null)
                Client().Headers.Add("AuthKey", _tokenvalue);
            Client().BaseAddress = new Uri(_baseUrl).ToString();
            return JsonConvert.DeserializeObject<T>(Client().DownloadString(_baseUrl + "/" + urlSegment.TrimStart('/')));
        }

        /// <summary>
        /// Serializes Obj to JSON, POSTs it with UploadData's default method, and decodes the reply
        /// as T, returned as object.
        /// </summary>
        protected object Send<T>(string urlSegment, object Obj)
        {
            String postData = JsonConvert.SerializeObject(Obj);
            if (Client().Headers.Get("AuthKey") == null)
                Client().Headers.Add("AuthKey", _tokenvalue);
            Client().Headers.Add(HttpRequestHeader.ContentType, "application/json");
            Client().BaseAddress = new Uri(_baseUrl).ToString();
            var HttpResult = Client().UploadData(_baseUrl + "/" + urlSegment.TrimStart('/'), Encoding.UTF8.GetBytes(postData));
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(HttpResult));
        }
        /// <summary>
        /// Reads the reply as plain integer text through Convert.ToInt32, which throws
        /// FormatException on non-numeric text.
        /// </summary>
        protected int SendData<T>(string urlSegment, object Obj)
        {
            String postData = JsonConvert.SerializeObject(Obj);
            if (Client().Headers.Get("AuthKey") == null)
                Client().Headers.Add("AuthKey", _tokenvalue);
            Client().Headers.Add(HttpRequestHeader.ContentType, "application/json");
            Client().BaseAddress = new Uri(_baseUrl).ToString();
            var HttpResult = Client().UploadData(_baseUrl + "/" + urlSegment.TrimStart('/'), Encoding.UTF8.GetBytes(postData));
            return Convert.ToInt32(Encoding.UTF8.GetString(HttpResult));
        }

        /// <summary>
        /// The reply must be JSON true or false; with a null Obj the body is the text null.
        /// </summary>
        protected bool Save<T>(string urlSegment, object Obj)
        {
            String postData = JsonConvert.SerializeObject(Obj);
            if (Client().Headers.Get("AuthKey") == null)
                Client().Headers.Add("AuthKey", _tokenvalue);
            Client().Headers.Add(HttpRequestHeader.ContentType, "application/json");
            Client().BaseAddress = new Uri(_baseUrl).ToString();
            var HttpResult = Client().UploadData(_baseUrl + "/" + urlSegment.TrimStart('/'), Encoding.UTF8.GetBytes(postData));
            return JsonConvert.DeserializeObject<bool>(Encoding.UTF8.GetString(HttpResult));
        }


        ~ProxyBaseWrapper()
        {
            Dispose(false);
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed WebClient is released, and only on the Dispose() path; the finalizer
        /// path leaves it alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_lazyClient != null)
            {
                // free other managed objects that implement
                // IDisposable only
                if (disposing)
                {
                    if (_lazyClient.IsValueCreated)
                    {
                        _lazyClient.Value.Dispose();
                        _lazyClient = null;
                    }
                }
            }
        }
    }
}
