/*
 * Keeps the signed-in parent's session data as bindable properties: user, linked child profiles,
 * device registration flag, local Windows accounts, about details and parent mode. Each setter
 * goes through the base class SetProperty. Windows accounts are loaded from the machine at
 * construction and again on clear, so they stay filled after logout, while ClearSettings resets
 * the rest.
 */
using Valtedor.Mvvm;
using Valtedor.Utils;
using System.Collections.Generic;
using System.Text.Json;
using UI.Models;

namespace Valtedor.Stores
{
    public class ValtedorSettingsStore : BindableBase
    {
        private User _user;
        private List<Child> _childProfiles;
        private bool _deviceRegistered;
        private List<WindowsAccount> _windowsAccounts;
        private AboutValtedor _aboutValtedor;

        private ParentMode _parentMode;

        public User User
        {
            get { return _user; }
            set { SetProperty(ref _user, value); }
        }

        /// <summary>
        /// List of children linked to this parent user
        /// </summary>
        public List<Child> ChildProfiles
        {
            get { return _childProfiles; }
            set { SetProperty(ref _childProfiles, value); }
        }

        public bool IsDeviceRegistered
        {
            get { return _deviceRegistered; }
            set { SetProperty(ref _deviceRegistered, value); }
        }

        public List<WindowsAccount> WindowsAccounts
        {
            get { return _windowsAccounts; }
            set { SetProperty(ref _windowsAccounts, value); }
        }

        public AboutValtedor AboutValtedor
        {
            get { return _aboutValtedor; }
            set { SetProperty(ref _aboutValtedor, value); }
        }

        public ParentMode ParentMode
        {
            get { return _parentMode; }
            set { SetProperty(ref _parentMode, value); }
        }

        public ValtedorSettingsStore()
        {
            // initalize any required only values.
            WindowsAccounts = WindowsUtils.GetWindowsAccounts();
        }

        /// <summary>
        /// Writes every public property of the store as one JSON string between marker lines, so
        /// the log holds the whole settings snapshot in one entry.
        /// </summary>
        public void LogSettings()
        {
            Logger.LogInfo("========== Settings ============");
            Logger.LogInfo(JsonSerializer.Serialize(this));
            Logger.LogInfo("================================");
        }

        /// <summary>
        /// This will be called when user is logged out from Parent Menu
        /// </summary>
        public void ClearSettings()
        {
            // Child profiles reset to an empty list rather than null, and Windows accounts are
            // read again from the machine instead of being emptied.
            User = null;
            ChildProfiles = new List<Child>();
            IsDeviceRegistered = false;
            WindowsAccounts = WindowsUtils.GetWindowsAccounts();
            AboutValtedor = null;            
            ParentMode = null;
        }
    }
}
