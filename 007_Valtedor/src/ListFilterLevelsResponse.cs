/*
 * Holds the status and filter levels copied from a listFilterLevels reply.
 */
using ValtedorWebApiResponse;

namespace Valtedor
{
    public class ListFilterLevelsResponse : StatusResponse
    {
        public responseFilterLevel [] filterLevels;
    }
}
