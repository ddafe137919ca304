/*
 * Names three notification kinds: an app update, a new task and a happiness question.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using Windows.UI.Notifications;
using BelroDor.ShellHelpers;

namespace BelroDor.Win10
{
    public enum NotificationType
    {
        AppUpdate,
        NewTask,
        HappinessQuestion
    };
}
