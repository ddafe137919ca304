// Test build only: the 005 notifier's command classes draw on WinForms' NotifyIcon, and its toasts
// on the Windows SDK. Linux has neither, so this library declares the bare members they name; the
// tests do not execute a command. Where a toast cannot be shown, NotificationManager says so, as
// on Windows without toast support, and the program's own pipe and command code is what is tested.
using System;

namespace Windows.UI.Notifications { }

namespace Microsoft.Toolkit.Uwp.Notifications { }

namespace System.Windows.Forms
{
    public enum ToolTipIcon { None, Info, Warning, Error }

    public class NotifyIcon
    {
        public bool Visible;
        public string Text;
        public System.Drawing.Icon Icon;
        public ContextMenuStrip ContextMenuStrip;
        public event EventHandler BalloonTipClicked, BalloonTipClosed;

        public void ShowBalloonTip(int timeout, string tipTitle, string tipText, ToolTipIcon tipIcon)
        {
        }
    }
}

namespace System.Windows.Forms
{
    public class ContextMenuStrip
    {
        public System.Collections.Generic.List<ToolStripItem> Items = new System.Collections.Generic.List<ToolStripItem>();
    }

    public class ToolStripItem
    {
        public bool Visible;
    }
}

namespace BelroDor.Win10
{
    public class NotificationManager
    {
        public static NotificationManager Instance { get; } = new NotificationManager();

        public bool showNotification(Notification notification)
        {
            return false;
        }
    }
}
