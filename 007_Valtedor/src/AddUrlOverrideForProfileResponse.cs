/*
 * Holds the status and URL override copied from an addUrlOverrideForProfile reply.
 */
using ValtedorWebApiResponse;

namespace Valtedor
{
    public class AddUrlOverrideForProfileResponse: StatusResponse
    {
        public responseUrlOverride urlOverride;
    }
}
