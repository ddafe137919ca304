/*
 * Lets an implementer report, through a read-only flag, whether the menu should be visible.
 */
namespace Valtedor.Interfaces
{
    interface INeedMenuVisibility
    {
        bool IsVisible { get; }
    }
}
