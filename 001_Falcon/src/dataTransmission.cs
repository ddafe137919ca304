/*
 * Sends a named API request through a Network object and turns the reply into an mwsResponse, so
 * callers get a status object instead of an exception. Null inputs give code 10002, a reply
 * without "?xml" gives 10003 with the raw reply as its message, and an exception inside the try
 * gives 10001 with the exception's message. Otherwise XmlSerialization deserializes the reply.
 * Each step is appended to FalconWebAPILog.txt, a relative path resolved against the working
 * directory.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Falcon
{
    class dataTransmission
    {
        Network conn;
        /// <summary>
        /// Keeps the raw reply of the most recent call that reached the network, and stays set
        /// across later calls on the same instance.
        /// </summary>
        public string responseString;
        ValtedorUtility valtedorUtility;
        public FalconWebApiResponse.mwsResponse sendData (string apiName, string apiRequest)
        {
            try
            {
                valtedorUtility = ValtedorUtility.getInstance;
                System.IO.File.AppendAllText("FalconWebAPILog.txt", (DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Got utility instance" + Environment.NewLine));
                if (apiName != null && apiRequest != null)
                {
                    System.IO.File.AppendAllText("FalconWebAPILog.txt", (DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " both not null" + Environment.NewLine));
                    conn = new Network();
                    System.IO.File.AppendAllText("FalconWebAPILog.txt", (DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Got network" + Environment.NewLine));
                 
                        
                    // StartNew runs conn.sendData on the thread pool, and .Result blocks until it
                    // finishes, so task holds whatever conn.sendData returned; a failure surfaces
                    // as an AggregateException.
                    var task = Task.Factory.StartNew(() => conn.sendData(apiName, apiRequest)).Result;
                    System.IO.File.AppendAllText("FalconWebAPILog.txt", (DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " result returned" + Environment.NewLine));
                    
                    // Reading task.Result blocks until the reply string is available.
                    responseString = task.Result;
                    System.IO.File.AppendAllText("FalconWebAPILog.txt", (DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Response: " + responseString + Environment.NewLine));

                    // Looks for the XML declaration anywhere in the reply, as in "<?xml
                    // version=...", and returns any other text unparsed under code 10003.
                    if (task.Result.Contains("?xml") == false)
                    {
                        FalconWebApiResponse.mwsResponse mwsResp = new FalconWebApiResponse.mwsResponse();
                        mwsResp.Status = new FalconWebApiResponse.mwsResponseStatus();
                        mwsResp.Status.code = "10003";
                        mwsResp.Status.message = task.Result;
                        System.IO.File.AppendAllText("FalconWebAPILog.txt", (DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " 10003:" + Environment.NewLine + mwsResp.Status.message + Environment.NewLine));
                        return mwsResp;
                    }
                   
                        System.IO.File.AppendAllText("FalconWebAPILog.txt", (DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Response:" + Environment.NewLine + task.Result + Environment.NewLine));
                        XmlSerialization xml = new XmlSerialization();

                        System.IO.File.AppendAllText("FalconWebAPILog.txt", (DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " Result: " + Environment.NewLine + task.Result));
                        // Parses the XML reply into an mwsResponse.
                        return xml.deserializeResponse(task.Result);
                 }
                else
                {
                    // Returned before any network call and without a log entry.
                    FalconWebApiResponse.mwsResponse mwsResp = new FalconWebApiResponse.mwsResponse();
                    mwsResp.Status = new FalconWebApiResponse.mwsResponseStatus();
                    mwsResp.Status.code = "10002";
                    mwsResp.Status.message = "request cannot be null. assign request parameters";
                    return mwsResp;
                }
            }
            catch (Exception e)
            {
                // Also covers failures to write the log file inside the try.
                FalconWebApiResponse.mwsResponse mwsResp = new FalconWebApiResponse.mwsResponse();
                mwsResp.Status = new FalconWebApiResponse.mwsResponseStatus();
                mwsResp.Status.code = "10001";
                mwsResp.Status.message = e.Message;
                System.IO.File.AppendAllText("FalconWebAPILog.txt", (DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " 10001:" + Environment.NewLine + e.Message + Environment.NewLine));
                return mwsResp;
            }
        }
    }
}
