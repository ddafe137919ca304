using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Valtedor
{
    /// <summary>
    /// Posts an XML body to the configured server URL plus an API name and returns the reply body
    /// as text, or an error message in place of the body.
    /// </summary>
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
                // With no server URL set, nothing is sent and the caller gets the message "Set
                // server Url" instead of a reply.
                if (uri != null)
                {
                    // The API name is appended with no separator, so the stored URL must already
                    // end where the name begins.
                    uri = uri + apiName;
                }
                else
                {
                    result = "Set server Url";
                    return result;
                }
                HttpClient client = new HttpClient();
                Uri ur = new Uri(uri);
                StringContent httpContent = new StringContent(xml, Encoding.UTF8, "application/xml");
                Task<HttpResponseMessage> postTask = client.PostAsync(ur, httpContent);

                HttpResponseMessage response = new HttpResponseMessage();

                // GetResult blocks the calling thread until the post completes, so this async
                // method never awaits anything; a failed connection surfaces as the
                // HttpRequestException itself, which the catch below turns into text.
                response = postTask.GetAwaiter().GetResult();

                if (response.IsSuccessStatusCode)
                {
                    Task<string> responseTask = response.Content.ReadAsStringAsync();

                    result = responseTask.Result;
                }
                else
                {
                    // Failures come back as text, for example status 404 gives "404HTTPS - Client
                    // error", with no space after the code.
                    int err = (int)response.StatusCode;
                    if (err >= 400 && err < 500)
                    {
                        result = ((int)response.StatusCode).ToString() + "HTTPS - Client error";
                    }
                    else if (err >= 500 && err < 600)
                    {
                        result = ((int)response.StatusCode).ToString() + "HTTPS - Server error";
                    }
                    else
                        result = ((int)response.StatusCode).ToString() + "HTTPS - Error";
                }
            }
            catch (HttpRequestException e)
            {
                // Only HttpRequestException is caught here, and its inner exception's message
                // becomes the result.
                result = e.InnerException.Message;
            }

            return result;
        }
    
    }
}
