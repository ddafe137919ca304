using ValtedorWebApiResponse;

namespace Valtedor
{
    /// <summary>
    /// Adds the registered device to the status of the call.
    /// </summary>
    public class RegisterDeviceResponse : StatusResponse
    {
        public responseDevice device;
    }
}
