/*
 * Wraps the user account and profile calls of the remote XML web API. createUser is the one call
 * that sends client id and version instead of a session, and when the reply's status code equals
 * "000" it stores the returned session token in the shared ValtedorUtility. Every later call in
 * this class, and in the other wrapper classes, reads that token. The other public methods store
 * their arguments in fields, build a request from the session and those fields, send the XML
 * through dataTransmission.sendData to a "user/..." path, and copy status plus one payload field
 * into small result types.
 */
using ValtedorWebApiRequest;
using System;
using System.Net.Http;
using System.Xml.Serialization;
using ValtedorWebApiResponse;

namespace Valtedor
{
    /// <summary>
    /// Field values persist between calls on one instance; each builder reads only the fields its
    /// public method just set.
    /// </summary>
    public class ValtedorUser
    {
        private ValtedorWebApiRequest.requestClient client;
        private ValtedorWebApiRequest.request request;
        private ValtedorWebApiResponse.response response;
        private ValtedorWebApiRequest.requestAccount account;
        private ValtedorWebApiRequest.requestCaptcha captcha;
        private ValtedorWebApiRequest.requestProfile profile;
        private ValtedorWebApiRequest.user user;
        private ValtedorWebApiRequest.device device;
        private dataTransmission dataTransfer;
        private ValtedorWebApiRequest.requestSession session;
        private ValtedorUtility valtedorUtility;
        private XmlSerialization xml;

        /// <summary>
        /// Each string keeps the XML last sent to its endpoint.
        /// </summary>
        private string createUserReq,requestAccountCaptchaReq,createProfileReq,updateProfileReq,deleteProfileReq,listAllProfilesReq,receiveNewsLetterReq,resetPasswordReq,getAccInfoReq;

        /// <summary>
        /// Fills the client block from the id and version stored in the singleton; only createUser
        /// uses it.
        /// </summary>
        private void setClient()
        {
            valtedorUtility = ValtedorUtility.getInstance;
            client = new ValtedorWebApiRequest.requestClient();
            client.id = valtedorUtility.getClientID();
            client.version = valtedorUtility.getClientVersion();
        }

        private void setAccount(ValtedorWebApiRequest.requestAccount acc)
        {
            account = acc;
        }

        private void setCaptcha(ValtedorWebApiRequest.requestCaptcha capt)
        {
            captcha = capt;
        }

        private void setDevice(ValtedorWebApiRequest.device dev)
        {
            device = dev;
        }

        /// <summary>
        /// Unlike the reports and subscription classes, this session carries only the token and no
        /// checksum.
        /// </summary>
        private void setSession()
        {
            valtedorUtility = ValtedorUtility.getInstance;
            session = new ValtedorWebApiRequest.requestSession();
            session.token = valtedorUtility.getToken();
        }

        private void setProfile(ValtedorWebApiRequest.requestProfile prof)
        {
            profile = prof;
        }

        private void setUser(ValtedorWebApiRequest.user u)
        {
            user = u;
        }

        /// <summary>
        /// Returns the lowercase hex MD5 of the given string through the singleton's doMd5Hash.
        /// </summary>
        private string getEncryptedPassword(string str)
        {
            ValtedorUtility instance = ValtedorUtility.getInstance;
            return instance.doMd5Hash(str);
        }

        /// <summary>
        /// Carries account, captcha, device and client but no session, so it does not depend on a
        /// token being set.
        /// </summary>
        private string getCreateUserReq()
        {
            request = new ValtedorWebApiRequest.request();
            request.account = account;
            request.captcha = captcha;
            request.device = device;
            request.client = client;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }
        
        /// <summary>
        /// The only builder that sets request.version, fixed to "1.0".
        /// </summary>
        private string getRequestAccountCaptchaReq()
        {
            request = new ValtedorWebApiRequest.request();
            request.version = "1.0";
            request.session = session;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }
        
        /// <summary>
        /// Create, delete and update profile builders produce the same body (profile plus session);
        /// the endpoint path decides the action.
        /// </summary>
        private string getCreateProfileReq()
        {
            request = new ValtedorWebApiRequest.request();
            request.profile = profile;
            request.session = session;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }
        private string getDeleteProfileReq()
        {
            request = new ValtedorWebApiRequest.request();
            request.profile = profile;
            request.session = session;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }
        private string getUpdateProfileReq()
        {
            request = new ValtedorWebApiRequest.request();
            request.profile = profile;
            request.session = session;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }
        private string getListAllProfilesReq()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }
        /// <summary>
        /// Sends the account object with the session, so the account fields supplied by the caller
        /// go to the receiveNewsLetter path.
        /// </summary>
        private string getReceiveNewsLetterReq()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            request.account = account;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }
        /// <summary>
        /// Sends the user object with the session to the resetPasswordRequest path.
        /// </summary>
        private string getResetPasswordReq()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            request.user = user;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }
        private string getAccountInfoReq()
        {
            request = new ValtedorWebApiRequest.request();
            request.session = session;
            xml = new XmlSerialization();
            return xml.serializeRequest(request);
        }


        /// <summary>
        /// Call order: setClient, setAccount, setCaptcha, setDevice, then the builder that reads
        /// all four fields, then the send.
        /// </summary>
        public CreateUserResponse createUser(ValtedorWebApiRequest.requestAccount account, ValtedorWebApiRequest.requestCaptcha captcha, ValtedorWebApiRequest.device device)
        {   
            setClient();
            setAccount(account);
            setCaptcha(captcha);
            setDevice(device);
            createUserReq = getCreateUserReq();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("user/createUser", createUserReq);
            // The inner check runs only when a code is present, so a reply without a code leaves
            // the stored token unchanged.
            if (response.status.code != null)
            {
                if (response.status.code.Equals("000"))
                {
                    ValtedorUtility instance = ValtedorUtility.getInstance;
                    // Storing the new token here makes every later setSession, in any of the
                    // wrapper classes, send it instead of the previous token.
                    instance.setToken(response.session.token);
                }
            }
            // Session, status and system are all copied out, so the caller also receives the
            // token.
            CreateUserResponse createUserResp = new CreateUserResponse();
            createUserResp.session = response.session;
            createUserResp.status = response.status;
            createUserResp.system = response.system;
            return createUserResp;
        }

        /// <summary>
        /// The result type has no status field, so only the captcha from the reply reaches the
        /// caller.
        /// </summary>
        public AccountCaptchaResponse requestAccountCaptcha()
        {
            setSession();
            requestAccountCaptchaReq = getRequestAccountCaptchaReq();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("user/requestAccountCaptcha", requestAccountCaptchaReq);
            AccountCaptchaResponse accCapRes = new AccountCaptchaResponse();
            accCapRes.captcha=response.captcha;
            return accCapRes;
        }
        /// <summary>
        /// Returns the created profile from the reply together with the status.
        /// </summary>
        public CreateProfileResponse createProfile(ValtedorWebApiRequest.requestProfile profile)
        {
            setSession();
            setProfile(profile);
            createProfileReq = getCreateProfileReq();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("user/createProfile", createProfileReq);
            CreateProfileResponse createProfRes = new CreateProfileResponse();
            createProfRes.status = response.status;
            createProfRes.profile = response.profile;
            return createProfRes;
        }
        /// <summary>
        /// Sends the caller's profile and returns only the status.
        /// </summary>
        public ValtedorWebApiResponse.StatusResponse updateProfile(ValtedorWebApiRequest.requestProfile profile)
        {
            setSession();
            setProfile(profile);
            updateProfileReq = getUpdateProfileReq();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("user/updateProfile", updateProfileReq);
            ValtedorWebApiResponse.StatusResponse statusresp = new ValtedorWebApiResponse.StatusResponse();
            statusresp.status = response.status;
            return statusresp;
        }
        /// <summary>
        /// Sends the caller's profile, which identifies the profile to delete, and returns only the
        /// status.
        /// </summary>
        public ValtedorWebApiResponse.StatusResponse deleteProfile(ValtedorWebApiRequest.requestProfile profile)
        {
            setSession();
            setProfile(profile);
            deleteProfileReq = getDeleteProfileReq();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("user/deleteProfile", deleteProfileReq);
            ValtedorWebApiResponse.StatusResponse statusresp = new ValtedorWebApiResponse.StatusResponse();
            statusresp.status = response.status;
            return statusresp;
        }

        /// <summary>
        /// The reply's profiles field is returned under the name profileslist.
        /// </summary>
        public ListAllProfilesResponse listAllProfiles()
        {
            setSession();
            listAllProfilesReq = getListAllProfilesReq();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("user/listAllProfiles", listAllProfilesReq);
            ListAllProfilesResponse allProfilesResp = new ListAllProfilesResponse();
            allProfilesResp.profileslist = response.profiles;
            allProfilesResp.status = response.status;
            return allProfilesResp;
        }
        /// <summary>
        /// Sends the account with the session and returns only the status.
        /// </summary>
        public ValtedorWebApiResponse.StatusResponse receiveNewsLetter(ValtedorWebApiRequest.requestAccount account)
        {
            setSession();
            setAccount(account);
            receiveNewsLetterReq = getReceiveNewsLetterReq();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("user/receiveNewsLetter", receiveNewsLetterReq);
            ValtedorWebApiResponse.StatusResponse statusresp = new ValtedorWebApiResponse.StatusResponse();
            statusresp.status = response.status;
            return statusresp;
        }

        /// <summary>
        /// Sends the user with the session and returns only the status.
        /// </summary>
        public ValtedorWebApiResponse.StatusResponse resetPasswordRequest(ValtedorWebApiRequest.user user)
        {
            setSession();
            setUser(user);
            resetPasswordReq = getResetPasswordReq();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("user/resetPasswordRequest", resetPasswordReq);
            ValtedorWebApiResponse.StatusResponse passResetResp = new ValtedorWebApiResponse.StatusResponse();
            passResetResp.status = new ValtedorWebApiResponse.responseStatus();
            passResetResp.status = response.status;
            return passResetResp;
        }

        /// <summary>
        /// Sends only the session and returns the account details with the status.
        /// </summary>
        public GetAccountInfoResp getAccountInfo()
        {
            setSession();
            getAccInfoReq = getAccountInfoReq();
            dataTransfer = new dataTransmission();
            response = dataTransfer.sendData("user/getAccountInfo", getAccInfoReq);
            GetAccountInfoResp reportSummary = new GetAccountInfoResp();
            reportSummary.status = response.status;
            reportSummary.account = response.account;
            return reportSummary;
        }
    }
    public class ListAllProfilesResponse : StatusResponse
    {
        public profilesProfile[] profileslist;
    }
    /// <summary>
    /// Adds the session and system blocks from the reply to the inherited status.
    /// </summary>
    public class CreateUserResponse : StatusResponse
    {
        public responseSession session;
        public responseSystem system;
    }
    /// <summary>
    /// Does not extend StatusResponse, so it carries the captcha alone.
    /// </summary>
    public class AccountCaptchaResponse
    {
        public responseCaptcha captcha;
    }
    public class CreateProfileResponse : StatusResponse
    {
        public responseProfile profile;
    }
    public class GetAccountInfoResp : StatusResponse
    {
        public responseAccount account;
    }
}
