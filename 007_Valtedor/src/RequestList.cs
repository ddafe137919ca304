/*
 * Wraps five request_list API calls behind typed methods. Each public method first refreshes the
 * session token from the ValtedorUtility singleton and stores its arguments in fields. A private
 * builder then copies the session and those fields into a new request object and serializes it to
 * XML. The XML goes to dataTransmission with a fixed endpoint path, and selected fields of the
 * reply are copied into a result object. All calls reuse the same fields, so each call overwrites
 * the request, response and argument values left by the one before.
 */
using ValtedorWebApiRequest;
using ValtedorWebApiResponse;

namespace Valtedor
{
    public class RequestList
    {
        /// <summary>
        /// Most recent request built and response received; both are replaced on every public call.
        /// </summary>
        private request request;
        private response response;
        private XmlSerialization xml;
        private dataTransmission dataTransfer;
        private ValtedorUtility valtedorUtility;
        private requestSession session;
        private requestUnblockRequestSetting unblockRequestSetting;
        private requestUnblockRequestFilters unblockRequestFilters;
        private requestRange range;
        private requestUnblockRequest unblockRequest;

        /// <summary>
        /// Serialized XML of the latest call of each kind, overwritten whenever that call runs
        /// again.
        /// </summary>
        string getUnblockRequestSummaryReq;
        string getUnblockRequestSettingsReq;
        string updateUnblockRequestSettingsReq;
        string listAllUnblockReq;
        string updateUnblockReq;

        /// <summary>
        /// Must run before any builder, since each builder copies this session into its request;
        /// the token is re-read on every call, so a token changed in the utility applies to the
        /// next call.
        /// </summary>
        private void setSession()
        {
            valtedorUtility = ValtedorUtility.getInstance;
            session = new requestSession();
            session.token = valtedorUtility.getToken();
        }

        /// <summary>
        /// These setters only store values; they have effect when the matching builder next runs.
        /// </summary>
        public void setUnblockRequestSetting(requestUnblockRequestSetting unblockReqSetting) { unblockRequestSetting = unblockReqSetting; }

        public void setUnblockRequestFilters(requestUnblockRequestFilters unblockReqFilter) { unblockRequestFilters = unblockReqFilter; }

        public void setRange(requestRange pRange) { range = pRange; }
        
        public void setUnblockRequest(requestUnblockRequest unblockReq) { unblockRequest = unblockReq; }

        /// <summary>
        /// The summary and settings reads send only the session, so this builder and the next
        /// produce identical XML and differ only in the endpoint they are sent to.
        /// </summary>
        private string getUnblockRequestSummaryRequest()
        {
            request = new request();
            request.session = session;

            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        private string getUnblockRequestSettingsRequest()
        {
            request = new request();
            request.session = session;

            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        /// <summary>
        /// Attaches whatever the setting field holds at this moment, or null if it was never set.
        /// </summary>
        private string updateUnblockRequestSettingsRequest()
        {
            request = new request();
            request.session = session;
            request.unblockRequestSetting = unblockRequestSetting;

            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        /// <summary>
        /// Filters and range travel together in one request, each taken from its field as last set.
        /// </summary>
        private string getlistAllUnblockRequests()
        {
            request = new request();
            request.session = session;
            request.unblockRequestFilters = unblockRequestFilters;
            request.range = range;

            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        private string getUpdateUnblockRequest()
        {
            request = new request();
            request.session = session;
            request.unblockRequest = unblockRequest;

            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }

        /// <summary>
        /// The order is session, build, send, then copy; the path string alone chooses the server
        /// endpoint.
        /// </summary>
        public GetUnblockRequestSummaryResponse getUnblockRequestSummary()
        {
            setSession();
            getUnblockRequestSummaryReq = getUnblockRequestSummaryRequest();

            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("request_list/getUnblockRequestSummary", getUnblockRequestSummaryReq);

            GetUnblockRequestSummaryResponse unblockReqRes = new GetUnblockRequestSummaryResponse();
            unblockReqRes.status = response.status;
            // Only the status and the summary are copied out; other parts of the shared response
            // are dropped.
            unblockReqRes.unblockRequestSummary = response.unblockRequestSummary;

            return unblockReqRes;
        }

        public GetUnblockRequestSettingsResponse getUnblockRequestSettings()
        {
            setSession();
            getUnblockRequestSettingsReq = getUnblockRequestSettingsRequest();

            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("request_list/getUnblockRequestSettings", getUnblockRequestSettingsReq);

            GetUnblockRequestSettingsResponse unblockReqRes = new GetUnblockRequestSettingsResponse();
            unblockReqRes.status = response.status;
            unblockReqRes.unblockRequestSetting = response.unblockRequestSetting;

            return unblockReqRes;
        }

        /// <summary>
        /// The parameter shares the field's name, so it is passed through the setter to reach the
        /// field that the builder reads.
        /// </summary>
        public StatusResponse updateUnblockRequestSettings(requestUnblockRequestSetting unblockRequestSetting)
        {
            setSession();
            setUnblockRequestSetting(unblockRequestSetting);
            updateUnblockRequestSettingsReq = updateUnblockRequestSettingsRequest();

            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("request_list/updateUnblockRequestSettings", updateUnblockRequestSettingsReq);

            // Updates report back only the status, with no payload.
            StatusResponse unblockReqRes = new StatusResponse();
            unblockReqRes.status = response.status;

            return unblockReqRes;
        }
        
        /// <summary>
        /// Both arguments are stored before the builder runs, because the builder reads fields, not
        /// parameters.
        /// </summary>
        public ListAllUnblockRequestsResponse listAllUnblockRequests(requestUnblockRequestFilters unblockRequestFilters, requestRange range)
        {
            setSession();
            setUnblockRequestFilters(unblockRequestFilters);
            setRange(range);
            listAllUnblockReq = getlistAllUnblockRequests();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("request_list/listAllUnblockRequests", listAllUnblockReq);

            ListAllUnblockRequestsResponse unblockReqRes = new ListAllUnblockRequestsResponse();
            unblockReqRes.status = response.status;
            // The array is shared by reference with the response object, not copied element by
            // element.
            unblockReqRes.unblockRequests = response.unblockRequests;

            return unblockReqRes;
        }
        public StatusResponse updateUnblockRequest(requestUnblockRequest unblockRequest)
        {
            setSession();
            setUnblockRequest(unblockRequest);
            updateUnblockReq = getUpdateUnblockRequest();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("request_list/updateUnblockRequest", updateUnblockReq);

            StatusResponse unblockReqRes = new StatusResponse();
            unblockReqRes.status = response.status;

            return unblockReqRes;
        }
    }
    /// <summary>
    /// Each result type adds to StatusResponse the one payload field its call returns; the two
    /// update calls need no subclass and return StatusResponse directly.
    /// </summary>
    public class GetUnblockRequestSummaryResponse : StatusResponse
    {
        public responseUnblockRequestSummary unblockRequestSummary;
    }

    public class GetUnblockRequestSettingsResponse : StatusResponse
    {
        public responseUnblockRequestSetting unblockRequestSetting;
    }

    public class ListAllUnblockRequestsResponse : StatusResponse
    {
        public responseUnblockRequest[] unblockRequests;
    }

    

}
