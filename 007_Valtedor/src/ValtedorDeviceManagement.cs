/*
 * Wraps six device operations that all follow one path. setSession puts the token from
 * ValtedorUtility.getInstance into a new requestSession. A setter then stores the caller's
 * argument in a field. A private builder packs the session and that field into a new request and
 * serializes it with XmlSerialization. dataTransmission.sendData receives the string with a
 * device/ path, and the returned response is copied field by field into a typed result. The
 * intermediate state lives in instance fields that each call overwrites, so they reflect only the
 * latest call.
 */
using ValtedorWebApiRequest;
using ValtedorWebApiResponse;

namespace Valtedor
{
    public class ValtedorDeviceManagement
    {
        
          /// <summary>
          /// Latest outgoing request and received reply; each public method replaces both, so they
          /// describe only the most recent operation.
          /// </summary>
          private request request = null;
            private response response = null;
            private dataTransmission dataTransfer;

            private ValtedorUtility valtedorUtility;
            private XmlSerialization xml;

            /// <summary>
            /// Builder inputs; each public method sets the ones its builder reads just before
            /// building, so a value left by an earlier call, such as device after registerDevice,
            /// never enters a later request.
            /// </summary>
            private requestSession session = null;
            private requestHash hash = null;
            private device device = null;
            private requestProfile profile = null;
            private requestRegions regions = null;

            /// <summary>
            /// Serialized XML of the latest request per operation; each is assigned and handed to
            /// sendData within one method and has no meaning between calls.
            /// </summary>
            private string registerDeviceReq = null;
            private string getMDMProfileForHashReq = null;
            private string getTokenForDeviceReq = null;
            private string getServerListReq = null;
            private string lockDeviceToAppReq = null;
            private string unlockDeviceFromAppReq = null;

            /// <summary>
            /// Runs first in every public method, so each request carries the token getToken
            /// returns at that moment rather than one captured earlier.
            /// </summary>
            private void setSession()
            {
                valtedorUtility = ValtedorUtility.getInstance;
                session = new requestSession();
                session.token = valtedorUtility.getToken();
            }
            private void setDevice(device d)
            {
                device = d;
            }
            private void setHash(requestHash hashValue)
            {
                hash = hashValue;
            }

            private void setProfile(requestProfile prof)
            {
                profile = prof;
            }

            private void setRegions(requestRegions region)
            {
               regions = region;
            }

            /// <summary>
            /// Carries device and session; hash, profile and regions stay null on the new request
            /// object.
            /// </summary>
            private string getRegisterDeviceReq()
            {
                request = new request();
                request.device = device;
                request.session = session;
                xml = new XmlSerialization();
                return xml.serializeRequest(request);
            }

            /// <summary>
            /// Carries only the hash and the session.
            /// </summary>
            private string getMDMProfileForHashRequest()
            {
                request = new request();
                request.hash = hash;
                request.session = session;
                xml = new XmlSerialization();
                return xml.serializeRequest(request);
            }


            /// <summary>
            /// The only builder that combines device with profile; both come straight from
            /// getTokenForDevice's arguments.
            /// </summary>
            private string getTokenForDeviceRequest()
            {
                request = new request();
                request.session = session;
                request.device = device;
                request.profile = profile;
                xml = new XmlSerialization();
                return xml.serializeRequest(request);
            }


            /// <summary>
            /// Carries the session and the regions value passed to getServerList, unchanged.
            /// </summary>
            private string getServerListRequest()
            {
                request = new request();
                request.session = session;
                request.regions = regions;
                xml = new XmlSerialization();
                return xml.serializeRequest(request);
            }

            /// <summary>
            /// The lock and unlock builders produce the same session-plus-device request; only the
            /// endpoint path chosen by the caller tells the two operations apart.
            /// </summary>
            private string lockDeviceToAppRequest()
            {
                request = new request();
                request.session = session;
                request.device = device;
                xml = new XmlSerialization();
                return xml.serializeRequest(request);
            }

            private string unlockDeviceFromAppRequest()
            {
                request = new request();
                request.session = session;
                request.device = device;
                xml = new XmlSerialization();
                return xml.serializeRequest(request);
            }
            
            /// <summary>
            /// Example: registerDevice(d) stores d, serializes session plus d, sends it to
            /// device/registerDevice, and returns response.device with response.status; if sendData
            /// returned null, reading response.device would throw NullReferenceException.
            /// </summary>
            public RegisterDeviceResponse registerDevice(device device)
            {
                setSession();
                setDevice(device);
                registerDeviceReq = getRegisterDeviceReq();

                dataTransfer = new dataTransmission();
                response = dataTransfer.sendData("device/registerDevice", registerDeviceReq);

                RegisterDeviceResponse d = new RegisterDeviceResponse();
                d.device = response.device;
                d.status = response.status;
                return d;
            }

            /// <summary>
            /// Returns the reply's status and the profile it gives for the supplied hash.
            /// </summary>
            public GetMDMProfileForHashResp getMDMProfileForHash(requestHash hash)
            {
                setSession();
                setHash(hash);
                getMDMProfileForHashReq = getMDMProfileForHashRequest();

                dataTransfer = new dataTransmission();
                response = dataTransfer.sendData("device/getMDMProfileForHash", getMDMProfileForHashReq);
                GetMDMProfileForHashResp d = new GetMDMProfileForHashResp();
                d.status = response.status;
                d.profile = response.profile;
                return d;
                }

            /// <summary>
            /// Sends device and profile together; the result holds the reply's token array, which
            /// may be null if the reply has none.
            /// </summary>
            public GetTokenForDeviceResp getTokenForDevice(device device, requestProfile profile)
            {
                setSession();
                setDevice(device);
                setProfile(profile);
                getTokenForDeviceReq = getTokenForDeviceRequest();

                dataTransfer = new dataTransmission();
                response = dataTransfer.sendData("device/getTokenForDevice", getTokenForDeviceReq);
                GetTokenForDeviceResp d = new GetTokenForDeviceResp();
                d.status = response.status;
                d.tokens = response.tokens;
                return d;
            }

            /// <summary>
            /// The regions argument is sent as given; the result's regions come only from the
            /// reply, not from the argument.
            /// </summary>
            public GetServerListResp getServerList(requestRegions  regions)
            {
                setSession();
                setRegions(regions);
                getServerListReq = getServerListRequest();
                
                dataTransfer = new dataTransmission();
                response = dataTransfer.sendData("device/getServerList", getServerListReq);
                GetServerListResp d = new GetServerListResp();
                d.status = response.status;
                d.regions = response.regions;
                return d;
            }

            /// <summary>
            /// Status-only result; any other data in the reply is not copied.
            /// </summary>
            public StatusResponse lockDeviceToApp(device device)
            {
                setSession();
                setDevice(device);
                lockDeviceToAppReq = lockDeviceToAppRequest();

                dataTransfer = new dataTransmission();
                response = dataTransfer.sendData("device/lockDeviceToApp", lockDeviceToAppReq);
                StatusResponse d = new StatusResponse();
                d.status = response.status;
                return d;
            }
            /// <summary>
            /// Same flow as lockDeviceToApp with the device/unlockDeviceFromApp path; only the
            /// status is returned.
            /// </summary>
            public StatusResponse unlockDeviceFromApp(device device)
            {
                setSession();
                setDevice(device);
                unlockDeviceFromAppReq = unlockDeviceFromAppRequest();

                dataTransfer = new dataTransmission();
                response = dataTransfer.sendData("device/unlockDeviceFromApp", unlockDeviceFromAppReq);
                StatusResponse d = new StatusResponse();
                d.status = response.status;
                return d;
            }

    }
}
