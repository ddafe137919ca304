/*
 * Posts an XML payload to a named API path under the server URL held by the ValtedorUtility
 * singleton and returns the whole outcome as one string. Callers get the response body on success,
 * a fixed prompt when no URL is set, a status-code message on an HTTP failure, or an exception
 * message when the request itself fails, so they must inspect the text rather than expect an
 * exception.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Valtedor
{
    class Network
    {
        private ValtedorUtility valtedorUtility;

        public async Task<string> sendData(string apiName, string xml)
        {
            string result;
            try
            {
                valtedorUtility = ValtedorUtility.getInstance;
                string uri = valtedorUtility.getUrl();
                if (uri != null)
                {
                    // The path is appended with no separator, so the stored URL must already end
                    // where the API path begins.
                    uri = uri + apiName;
                }
                else
                {
                    return "Set server Url";
                }
                HttpClient client = new HttpClient();
                Uri requestUri = new Uri(uri);
                StringContent httpContent = new StringContent(xml, Encoding.UTF8, "application/xml");
                Task<HttpResponseMessage> postTask = client.PostAsync(requestUri, httpContent);

                // GetResult blocks the calling thread until the post completes, so this async
                // method never awaits anything; a failed connection surfaces as the
                // HttpRequestException itself, which the catch below turns into text.
                HttpResponseMessage response = postTask.GetAwaiter().GetResult();

                if (response.IsSuccessStatusCode)
                {
                    // Only 2xx responses reach here; the body is returned verbatim, whatever
                    // format the server used.
                    result = response.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    int statusCode = (int)response.StatusCode;
                    if (statusCode >= 400 && statusCode < 500)
                    {
                        // A 404 yields the text 404HTTPS - Client error, with no space between
                        // code and label.
                        result = statusCode.ToString() + "HTTPS - Client error";
                    }
                    else if (statusCode >= 500 && statusCode < 600)
                    {
                        result = statusCode.ToString() + "HTTPS - Server error";
                    }
                    else
                        result = statusCode.ToString() + "HTTPS - Error";
                }
            }
            catch (HttpRequestException e)
            {
                // The message of the wrapped cause is returned in place of a response body.
                result = e.InnerException.Message;
            }

            return result;
        }
    
    }
}
