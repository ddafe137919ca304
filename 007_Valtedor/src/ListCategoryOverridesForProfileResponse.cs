/*
 * Holds the status and category overrides copied from listCategoryOverridesForProfile.
 */
using ValtedorWebApiResponse;

namespace Valtedor
{
    public class ListCategoryOverridesForProfileResponse:StatusResponse
    {
        public responseCategoryOverride [] categoryOverrides;
    }
}
