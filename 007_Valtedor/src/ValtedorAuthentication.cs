using ValtedorWebApiResponse;

namespace Valtedor
{
    /// <summary>
    /// Logs an existing account in from a device; on success the session token is stored for every
    /// later call, as createUser does.
    /// </summary>
    public class ValtedorAuthentication
    {
        /// <summary>
        /// Overwritten on every doLogin call, so one instance keeps only the last exchange.
        /// </summary>
        private ValtedorWebApiRequest.request request;
        private response response;
        private dataTransmission dataTransfer;
        private XmlSerialization xml;

        public LoginResponse doLogin(ValtedorWebApiRequest.user user, ValtedorWebApiRequest.device device)
        {
            ValtedorUtility valtedorUtility = ValtedorUtility.getInstance;
            request = new ValtedorWebApiRequest.request();
            request.user = user;
            request.device = device;
            request.client = new ValtedorWebApiRequest.requestClient();
            request.client.id = valtedorUtility.getClientID();
            request.client.version = valtedorUtility.getClientVersion();
            xml = new XmlSerialization();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("authentication/doLogin", xml.serializeRequest(request));
            // Only code "000" stores the token; calling Equals on the literal avoids throwing on a
            // null code.
            if ("000".Equals(response.status.code))
            {
                valtedorUtility.setToken(response.session.token);
            }
            // Status and session are copied whatever the code, so callers must check the status
            // themselves.
            LoginResponse loginResp = new LoginResponse();
            loginResp.status = response.status;
            loginResp.session = response.session;
            return loginResp;
        }
    }

    public class LoginResponse : StatusResponse
    {
        public responseSession session;
    }
}
