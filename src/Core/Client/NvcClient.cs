using System;
using System.IO;
using System.Linq;
using System.Net;
using Xamarin.Auth;

namespace cyriLia.Certificati.Core.Client
{
    /// <summary>
    /// Client REST della nuvola cyriLia: ogni richiesta è firmata OAuth 1.0a (HMAC-SHA1) con la
    /// chiave dell'applicazione e il token dell'account cloud. Gli errori HTTP arrivano come
    /// WebException; un 401 vuol dire token revocato.
    /// </summary>
    public class NvcClient
    {
        public const string AccessTokenRevokedMessage = "Access token revocato";

        private readonly string _baseAddress;
        private Account _account;

        /// <summary>
        /// Usa l'indirizzo corrente della nuvola (Constants.Master.BaseAddress), letto a ogni richiesta.
        /// </summary>
        public NvcClient()
        {
        }

        public NvcClient(string baseAddress)
        {
            _baseAddress = baseAddress;
        }

        /// <summary>
        /// L'account cloud; se non impostato, quello salvato nel contesto.
        /// </summary>
        public Account Account
        {
            get { return _account ?? Context.Current.AccountFor(Constants.Slave.Account.CloudServiceName); }
            set { _account = value; }
        }

        /// <summary>
        /// GET di una risorsa: restituisce il corpo della risposta.
        /// </summary>
        public Stream Get(string relativeAddress, string queryString)
        {
            var response = Send(CreateRequest("GET", relativeAddress, queryString));
            var body = new MemoryStream();
            using (response)
                response.GetResponseStream().CopyTo(body);
            body.Position = 0;
            return body;
        }

        /// <summary>
        /// POST di una entry XML.
        /// </summary>
        public void Post(string relativeAddress, Stream content)
        {
            var request = CreateRequest("POST", relativeAddress, null);
            request.ContentType = "application/xml; charset=utf-8";
            // Chi chiama può passare lo stream appena scritto, con la posizione in fondo.
            if (content.CanSeek)
                content.Position = 0;
            using (var requestStream = request.GetRequestStream())
                content.CopyTo(requestStream);
            Send(request).Dispose();
        }

        private HttpWebRequest CreateRequest(string method, string relativeAddress, string queryString)
        {
            var account = Account;
            string token = null, tokenSecret = null;
            if (account == null || !account.Properties.TryGetValue("oauth_token", out token) || string.IsNullOrEmpty(token))
                throw new NoTokenProvidedException("Nessun token di accesso a cyriLia: eseguire l'attivazione.");
            account.Properties.TryGetValue("oauth_token_secret", out tokenSecret);

            // The query string is sent re-encoded (RFC 3986), so what is signed is what the server reads.
            var parameters = OAuth1.ParseQuery(queryString);
            var address = new Uri(new Uri(_baseAddress ?? Constants.Master.BaseAddress), relativeAddress).AbsoluteUri;
            if (parameters.Count > 0)
                address += "?" + OAuth1.FormatQuery(parameters);
            var url = new Uri(address);

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Accept = "application/xml";
            request.Headers[HttpRequestHeader.Authorization] = OAuth1.GetAuthorizationHeader(method, url,
                Constants.Slave.OAuth.ConsumerKey, Constants.Slave.OAuth.ConsumerSecret, token, tokenSecret);
            return request;
        }

        private HttpWebResponse Send(HttpWebRequest request)
        {
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized)
            {
                ex.Response.Dispose();
                MessagingCenter.Send<NvcClient>(this, AccessTokenRevokedMessage);
                throw new AccessRevokedException("L'accesso a cyriLia è stato revocato.", ex);
            }
        }
    }
}
