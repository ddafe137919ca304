/*
 * Holds listUrlOverridesForProfile results: status, URL overrides, and the whitelist-only value
 * from that reply.
 */
using ValtedorWebApiResponse;

namespace Valtedor
{
    public class ListUrlOverridesForProfileResponse :StatusResponse
    {
        public responseUrlOverride[] urlOverrides;
        public responseWhitelistOnly whitelistOnly;
    }
}
