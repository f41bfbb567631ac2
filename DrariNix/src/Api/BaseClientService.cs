/*
 * Sends a blocking, authenticated GET to a base URL joined with a method path, using the token
 * held in Global, and deserializes the JSON reply into the requested type.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace DrariNix.Api
{
    public class BaseClientService
    {
        protected static T GetResult<T>(string apiBaseUrl, string apiMethod) where T : class, new()
        {
            using (var newClient = new HttpClient())
            {
                var message = new HttpRequestMessage()
                {
                    Method = HttpMethod.Get,
                    RequestUri = new Uri(apiBaseUrl + apiMethod),
                    Headers = 
                                {
                                    { HttpRequestHeader.Authorization.ToString(), "Bearer " + Global.Instance.ApiToken },
                                    { HttpRequestHeader.Accept.ToString(), "application/json" },
                                    { "X-Version", "1" },
                                }
                };

                // The async send is waited on synchronously. Any status other than 200, including
                // other 2xx codes, falls through to the generic exception below.
                var response = newClient.SendAsync(message).ConfigureAwait(false).GetAwaiter().GetResult();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    try
                    {
                        return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult());
                    }
                    catch
                    {
                        // A body that fails to deserialize yields a default-constructed instance
                        // rather than an error, which is why T must have a parameterless
                        // constructor.
                        return new T();
                    }
                }

                throw new Exception("Internal server Error");
            }
        }
    }
}
