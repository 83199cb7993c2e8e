/*
 * Builds and sends the app's HTTP requests. Each helper creates a fresh HttpClient, sets a JSON
 * Accept header and, when asked, a Basic Authorization header, then sends to the base URL plus a
 * controller path. A non-success status is raised as a plain Exception whose message is the
 * response body. A successful body is deserialized with Json.NET into the requested type.
 * WebAPICalls derives from this class and supplies the controller names.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using InmateRoster.Abstraction.Enums;
using InmateRoster.Abstraction.Model;
using Newtonsoft.Json;

namespace InmateRoster.Services
{
    public class WebApiExtension
    {
        protected Uri GetUri(string controller)
        {
            // The controller is appended with no separator, so ServiceBaseUrl must already end
            // with any slash needed between the two.
            Uri baseUri = new Uri(string.Format("{0}{1}", Constants.ServiceSettings.ServiceBaseUrl, controller));
            return baseUri;
        }

        private HttpClient GetHttpClient()
        {
            // A new client is made per request with a 30-second timeout. The buffer cap of 100 *
            // 1024 * 1024 = 104,857,600 bytes makes larger responses fail.
            var client = new HttpClient()
            {
                Timeout = TimeSpan.FromSeconds(30),
                MaxResponseContentBufferSize = 100 * 1024 * 1024
            };
            return client;
        }

        protected String GetAuthenticationToken(AuthType authType)
        {
            // Produces the Base64 of user:password that the Basic scheme expects; NoLogin and any
            // unlisted value return the empty string.
            String authToken = string.Empty;
            switch (authType)
            {
                case AuthType.AdminLogin:
                    authToken = Convert.ToBase64String(Encoding.ASCII.GetBytes("ADMIN:" + Convert.ToBase64String(Encoding.ASCII.GetBytes("ADMIN_PASSWORD_PLACEHOLDER"))));
                    break;
                case AuthType.AgencyLogin:
                    // SelectedAgency fills both halves, so agency abc yields the Base64 of
                    // abc:abc. An unset agency concatenates as empty strings and yields the Base64
                    // of a lone colon.
                    authToken = Convert.ToBase64String(Encoding.ASCII.GetBytes(Helpers.Settings.SelectedAgency + ":" + Helpers.Settings.SelectedAgency));
                    break;
                case AuthType.NoLogin:
                    break;
            }
            return authToken;
        }

        protected async Task<T> GetAsync<T>(string controller, AuthType authType = AuthType.NoLogin) where T : new()
        {
            var client = GetHttpClient();
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            if (authType != AuthType.NoLogin)
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", GetAuthenticationToken(authType));
            }
            var response = await client.GetAsync(GetUri(controller));

            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
            // Ignoring nulls leaves members at their defaults when the JSON carries null, instead
            // of failing on value-type members.
            var jsonHandling = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
            };
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync(), jsonHandling);
        }

        protected async Task PutAsync<T>(string controller, T payload, AuthType authType) where T : new()
        {
            var client = GetHttpClient();
            var stringPayLoad = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            // Unlike GetAsync and PostAsync, this always sets the Authorization header, with an
            // empty token for NoLogin.
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", GetAuthenticationToken(authType));
            var response = await client.PutAsync(GetUri(controller), stringPayLoad);

            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        protected async Task<TReturn> PostAsync<T, TReturn>(string controller, T payload, AuthType authType = AuthType.NoLogin) where T : new() where TReturn : new()
        {
            var client = GetHttpClient();
            var stringPayLoad = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            if (authType != AuthType.NoLogin)
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", GetAuthenticationToken(authType));
            }
            var response = await client.PostAsync(GetUri(controller), stringPayLoad);

            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
            // No serializer settings are passed here, so JSON nulls follow Json.NET defaults
            // rather than being ignored.
            return JsonConvert.DeserializeObject<TReturn>(await response.Content.ReadAsStringAsync());
        }

        public async Task<bool> UrlExists(string url)
        {
            var client = GetHttpClient();
            var request = new HttpRequestMessage(HttpMethod.Head, url);
            var response = await client.SendAsync(request);
            // Sends a HEAD request and returns true only for a 2xx status; network failures and
            // timeouts surface as exceptions rather than false.
            return response.IsSuccessStatusCode;
        }

        private String GenerateAccessToken(String userName, String passWord)
        {
            return null;
        }
    }
}
