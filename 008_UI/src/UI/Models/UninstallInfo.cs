/*
 * Wraps a single read-only Authentication flag that is supplied at construction.
 */
namespace UI.Models
{
    public class UninstallInfo
    {
        public bool Authentication { get; }

        public UninstallInfo(bool authenticate)
        {
            Authentication = authenticate;
        }
    }
}
