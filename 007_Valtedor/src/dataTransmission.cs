using System;
using System.Threading.Tasks;
using ValtedorWebApiResponse;

namespace Valtedor
{
    /// <summary>
    /// Sends one named request through Network and maps every outcome to a response; error codes
    /// are 10001 for an exception, 10002 for a null argument, 10003 for a reply without an XML
    /// declaration (its text becomes the message).
    /// </summary>
    class dataTransmission
    {
        private Network conn;
        /// <summary>
        /// Holds the raw text of the last reply.
        /// </summary>
        public string responseString;

        public response sendData(string apiName, string apiRequest)
        {
            Task<string> returnValue;
            response returnResponse;
            try
            {
                if ((apiName != null) && (apiRequest != null))
                {
                    conn = new Network();
                    // conn.sendData returns a task. Starting it on a pool thread means its
                    // continuations need no caller context, so waiting here from the UI thread
                    // does not deadlock. The outer Result gives the inner task; the next Result
                    // blocks until the reply arrives.
                    returnValue = Task.Factory.StartNew(() => conn.sendData(apiName, apiRequest)).Result;
                    responseString = returnValue.Result;
                    // "?xml" anywhere in the text counts; anything else, such as an HTML error
                    // page, becomes 10003.
                    if (responseString.Contains("?xml"))
                    {
                        XmlSerialization xmlResponse = new XmlSerialization();
                        return xmlResponse.deserializeResponse(responseString);
                    }
                    returnResponse = new response();
                    returnResponse.status = new responseStatus();
                    returnResponse.status.code = "10003";
                    returnResponse.status.message = responseString;
                    return returnResponse;
                }
                returnResponse = new response();
                returnResponse.status = new responseStatus();
                returnResponse.status.code = "10002";
                returnResponse.status.message = "request cannot be null. assign request parameters";
                return returnResponse;
            }
            catch (Exception e)
            {
                // A failed task surfaces as AggregateException, so the message is then the
                // wrapper's rather than the network error's.
                returnResponse = new response();
                returnResponse.status = new responseStatus();
                returnResponse.status.code = "10001";
                returnResponse.status.message = e.Message;
                return returnResponse;
            }
        }
    }
}
