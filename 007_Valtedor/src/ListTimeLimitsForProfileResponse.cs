/*
 * Holds the status and time limits copied from listTimeLimitsForProfile.
 */
using ValtedorWebApiResponse;

namespace Valtedor
{
    public class ListTimeLimitsForProfileResponse : StatusResponse
    {
        public responseTimeLimit[] timelimits;
    }
}
