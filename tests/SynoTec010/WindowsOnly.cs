// Test build only: 010's Service.cs imports System.Windows.Forms and has one SendCommand overload
// that takes the notifier's Command (clsCommands.cs, built on WinForms' NotifyIcon); the tests do
// not call it. Neither exists on Linux, so the bare names are declared for this library.
namespace System.Windows.Forms { }

namespace SynoTec
{
    public abstract class Command
    {
        public abstract int getCommandBuffer(ref System.Text.StringBuilder buffer);
    }
}
