/*
 * Holds the status and whitelist-only value copied from getWhitelistOnlyModeForProfile.
 */
using ValtedorWebApiResponse;

namespace Valtedor
{
    public class GetWhitelistOnlyModeForProfileResponse : StatusResponse
    {
        public responseWhitelistOnly whitelistOnly;
    }
}
