/*
 * Lets an implementer report, through a read-only flag, whether backward navigation is currently
 * possible.
 */
namespace Valtedor.Interfaces
{
    interface ISupportNavigateBack
    {
        bool CanGoBack { get; }
    }
}
