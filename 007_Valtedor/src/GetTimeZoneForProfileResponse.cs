/*
 * Holds the status and time zone copied from a getTimeZoneForProfile reply.
 */
using ValtedorWebApiResponse;
namespace Valtedor
{
    public class GetTimeZoneForProfileResponse : StatusResponse
    {
        public responseTimeZone timezone;
    }
}
