/*
 * Exposes a fixed child name for the screen-time warning view to bind to.
 */
using Valtedor.Mvvm;

namespace UI.ViewModels
{
    class ScreentimeWarningViewModel:ViewModelBase
    {
        public string ChildName { get; } = "Test";
    }
}
