/*
 * Sends JSON requests to the server with a WebClient that carries either a bearer token or a user
 * hash with its salt, plus an optional system id header. Get and Post turn responses into values
 * through JsonHelper or a converter the caller passes in, and BuildUri appends query dictionaries
 * to the URI.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using Lorleno.Common.Helpers;

namespace Lorleno.Installer.Backend.Helpers
{
    public class HttpHelper
    {
        private readonly long _systemId;
        private readonly string _token;
        private readonly string _salt;
        private readonly string _hash;

        /// <summary>
        /// Token mode: each request sends "Authorization: bearer &lt;token&gt;".
        /// </summary>
        public HttpHelper(string token, long systemId)
        {
            _token = token;
            _systemId = systemId;
        }

        /// <summary>
        /// User mode: a salt is made once per instance, and each request sends "user &lt;name&gt;
        /// &lt;hash&gt;" with the salt in X-Salt. systemId defaults to -1, which leaves out the
        /// X-System header.
        /// </summary>
        public HttpHelper(string username, string password, long systemId = -1)
        {
            _salt = AuthHelper.CreateSalt(32);
            _hash = username + " " + AuthHelper.GetPasswordHash(AuthHelper.GetPasswordGuid(password), _salt);
            _systemId = systemId;
        }

        public void Delete(Uri uri, Dictionary<string, object> query)
        {
            using (var client = GetWebClient())
            {
                client.UploadData(BuildUri(uri, query), "DELETE", new byte[0]);
            }
        }

        public T Get<T>(Uri uri, Dictionary<string, object> query = null)
        {
            using (var client = GetWebClient())
            {
                return JsonHelper.Deserialize<T>(client.DownloadString(BuildUri(uri, query)));
            }
        }

        /// <summary>
        /// The identity converter discards the raw response string, so nothing is returned.
        /// </summary>
        public void Post(Uri uri, object body, Dictionary<string, object> query = null)
        {
            Post(uri, body, a => a, query);
        }

        public T Post<T>(Uri uri, object body, Func<string, T> converter, Dictionary<string, object> query = null)
        {
            using (var client = GetWebClient())
            {
                client.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                // A null body is sent as an empty payload.
                string strBody = body != null ? JsonHelper.Serialize(body) : string.Empty;
                byte[] bodyBytes = Encoding.UTF8.GetBytes(strBody);
                string response = Encoding.UTF8.GetString(client.UploadData(BuildUri(uri, query), "POST", bodyBytes));
                return converter(response);
            }
        }

        /// <summary>
        /// Values are escaped with Uri.EscapeUriString and keys are not: {"a", 1} gives uri?a=1,
        /// and an empty dictionary leaves a bare trailing "?".
        /// </summary>
        private static string BuildUri(Uri uri, Dictionary<string, object> query = null)
        {
            if (query != null)
            {
                return uri + "?" + string.Join("&", query.Select(kvp => kvp.Key + "=" + Uri.EscapeUriString(kvp.Value.ToString())).ToArray());
            }

            return uri.ToString();
        }

        private WebClient GetWebClient()
        {
            var webClient = new WebClient();
            if (_token != null)
            {
                webClient.Headers.Add(HttpRequestHeader.Authorization, "bearer " + _token);
            }
            else
            {
                webClient.Headers.Add(HttpRequestHeader.Authorization, "user " + _hash);
                webClient.Headers.Add("X-Salt", _salt);
            }

            if (_systemId > 0)
            {
                webClient.Headers.Add("X-System", _systemId.ToString(CultureInfo.InvariantCulture));
            }

            return webClient;
        }
    }
}
