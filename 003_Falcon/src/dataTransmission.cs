/*
 * Sends a named API request through Network and blocks until the text reply arrives. XML replies
 * are logged and deserialized into an mwsResponse. Every other outcome becomes an mwsResponse
 * whose Status holds a code and message, so callers get a result instead of an exception.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FalconWebApiResponse;

namespace Falcon
{
    class dataTransmission
    {
        private Network conn;
        /// <summary>
        /// Raw text of the last reply. It is set before the XML check, so it also holds non-XML
        /// replies, but it keeps its earlier value if the call throws.
        /// </summary>
        public string responseString;
        public mwsResponse sendData(string apiName, string apiRequest)
        {
            Task<string> returnValue;
            mwsResponse returnResponse;
            try
            {
                if ((apiName != null) && (apiRequest != null))
                {
                    conn = new Network();
                    // The lambda yields a Task<string>, so this .Result only returns that inner
                    // task; the next line blocks on it.
                    returnValue = Task.Factory.StartNew(() => conn.sendData(apiName, apiRequest)).Result;
                    responseString = returnValue.Result;
                    // Looks for an XML declaration marker; any other reply is returned as code
                    // 10003 with the raw text as its message.
                    if (returnValue.Result.Contains("?xml"))
                    {
                        File.AppendAllText("GalberaWebAPILog.txt", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " Response:" + Environment.NewLine + returnValue.Result + Environment.NewLine);
                        XmlSerialization xmlResponse = new XmlSerialization();
                        return xmlResponse.deserializeResponse(returnValue.Result);
                    }
                    else
                    {
                        returnResponse = new mwsResponse();
                        returnResponse.Status = new mwsResponseStatus();
                        returnResponse.Status.code = "10003";
                        returnResponse.Status.message = returnValue.Result;
                        return returnResponse;
                    }
                }
                else
                {
                    returnResponse = new mwsResponse();
                    returnResponse.Status = new mwsResponseStatus();
                    returnResponse.Status.code = "10002";
                    returnResponse.Status.message = "request cannot be null. assign request parameters";
                    return returnResponse;
                }
            }
            catch (Exception e)
            {
                returnResponse = new mwsResponse();
                returnResponse.Status = new mwsResponseStatus();
                returnResponse.Status.code = "10001";
                // Exceptions rethrown by Result come wrapped in an AggregateException, so this is
                // usually the wrapper's message.
                returnResponse.Status.message = e.Message;
                return returnResponse;
            }
        }
    }
}
