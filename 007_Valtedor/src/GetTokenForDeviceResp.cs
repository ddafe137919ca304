/*
 * Holds the status and token array copied from a getTokenForDevice reply.
 */
using ValtedorWebApiResponse;
namespace Valtedor
{
    public class GetTokenForDeviceResp : StatusResponse
    {
        public token[] tokens;
    }
}
