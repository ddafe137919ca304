/*
 * Holds the status and region array copied from a getServerList reply.
 */
using ValtedorWebApiResponse;
namespace Valtedor
{
    public class GetServerListResp : StatusResponse
    {
        public responseRegion[] regions;
    }
}
