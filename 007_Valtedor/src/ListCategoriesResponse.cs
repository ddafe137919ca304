/*
 * Shared result of the four category-listing calls: status plus a category array.
 */
using ValtedorWebApiResponse;

namespace Valtedor
{
    public class ListCategoriesResponse: StatusResponse
    {
        public responseCategory [] categories;
    }
}
