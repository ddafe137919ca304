/*
 * Holds the status and profile copied from a getMDMProfileForHash reply.
 */
using ValtedorWebApiResponse;
namespace Valtedor
{
    public class GetMDMProfileForHashResp: StatusResponse
    {
        public responseProfile profile;
    }
}
