using Valtedor;
using ValtedorWebApiRequest;
using ValtedorWebApiResponse;

namespace ValtedorLibrary
{
    /// <summary>
    /// The Active Directory integration of an account: the integration for a Windows domain and the
    /// maps of its users to child profiles. Every call sends the session and the integration.
    /// </summary>
    public class WindowsActiveDirectory
    {
        /// <summary>
        /// These hold the last call's request and reply; each call replaces them.
        /// </summary>
        private request request;
        private response response;
        private dataTransmission dataTransfer;
        private XmlSerialization xml;

        /// <summary>
        /// Builds a fresh request per call and reads the session token at that moment, so the next
        /// call uses a renewed token. A null integration or userMaps is left out of the XML. The
        /// result is the parsed reply, or a client-made status (10001-10003) with every other part
        /// null.
        /// </summary>
        private response send(string apiName, requestIntegration integration, requestUserMap[] userMaps)
        {
            request = new request();
            request.session = new requestSession();
            request.session.token = ValtedorUtility.getInstance.getToken();
            request.integration = integration;
            request.userMaps = userMaps;
            xml = new XmlSerialization();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData(apiName, xml.serializeRequest(request));
            return response;
        }

        public RequestIntegrationResponse requestIntegration(requestIntegration integration)
        {
            response = send("integration/requestIntegration", integration, null);
            RequestIntegrationResponse integrationResp = new RequestIntegrationResponse();
            integrationResp.status = response.status;
            integrationResp.integration = response.integration;
            return integrationResp;
        }

        public ListExternalUserMappingResponse listExternalUserMapping(requestIntegration integration)
        {
            response = send("integration/listExternalUserMapping", integration, null);
            ListExternalUserMappingResponse listResp = new ListExternalUserMappingResponse();
            listResp.status = response.status;
            listResp.userMaps = response.userMaps;
            return listResp;
        }

        public CreateExternalUserMappingResponse createExternalUserMapping(requestIntegration integration, requestUserMap[] userMaps)
        {
            response = send("integration/createExternalUserMapping", integration, userMaps);
            CreateExternalUserMappingResponse createResp = new CreateExternalUserMappingResponse();
            createResp.status = response.status;
            createResp.userMaps = response.userMaps;
            return createResp;
        }

        public UpdateExternalUserMappingResponse updateExternalUserMapping(requestIntegration integration, requestUserMap[] userMaps)
        {
            response = send("integration/updateExternalUserMapping", integration, userMaps);
            UpdateExternalUserMappingResponse updateResp = new UpdateExternalUserMappingResponse();
            updateResp.status = response.status;
            updateResp.userMaps = response.userMaps;
            return updateResp;
        }

        public DeleteExternalUserMappingResponse deleteExternalUserMapping(requestIntegration integration, requestUserMap[] userMaps)
        {
            // The reply's user maps are not copied; only the status tells whether the delete went
            // through.
            response = send("integration/deleteExternalUserMapping", integration, userMaps);
            DeleteExternalUserMappingResponse deleteResp = new DeleteExternalUserMappingResponse();
            deleteResp.status = response.status;
            return deleteResp;
        }
    }

    public class RequestIntegrationResponse : StatusResponse
    {
        public responseIntegration integration;
    }

    public class ListExternalUserMappingResponse : StatusResponse
    {
        public responseUserMap[] userMaps;
    }

    public class CreateExternalUserMappingResponse : StatusResponse
    {
        public responseUserMap[] userMaps;
    }

    public class UpdateExternalUserMappingResponse : StatusResponse
    {
        public responseUserMap[] userMaps;
    }

    public class DeleteExternalUserMappingResponse : StatusResponse
    {
    }
}
