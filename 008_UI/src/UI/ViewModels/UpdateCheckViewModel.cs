/*
 * View model for an update screen that starts an update check through the service when it is
 * built, and on command downloads the installer matching the OS bitness, then launches it once its
 * signature verifies. Bound properties report progress and errors, and ShowProgress also marks a
 * download in flight. _installerFile is set by the command and read by the completion handler, so
 * one WebClient and one path serve a single download at a time. Dispose cancels any pending
 * download and detaches the handlers.
 */
using Valtedor.Interfaces;
using Valtedor.Mvvm;
using Valtedor.Service;
using Valtedor.Stores;
using Valtedor.Utils;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace UI.ViewModels
{
    class UpdateCheckViewModel : ViewModelBase, INeedMenuVisibility, ISupportNavigateBack
    {
        readonly IValtedorService _valtedorService;
        readonly WebClient _downloadClient;
        string _installerFile;

        public bool IsVisible => ValtedorSettingsStore.User != null;

        bool _showProgress;
        public bool ShowProgress
        {
            get => _showProgress;
            set => SetProperty(ref _showProgress, value);
        }

        int _downloadProgress;
        public int DownloadProgress
        {
            get => _downloadProgress;
            set => SetProperty(ref _downloadProgress, value);
        }

        string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        Valtedor.Commands.DelegateCommand _updateCommand;
        public Valtedor.Commands.DelegateCommand UpdateCommand => _updateCommand ?? (_updateCommand = new Valtedor.Commands.DelegateCommand(ExecuteUpdateCommand));

        public ValtedorSettingsStore ValtedorSettingsStore { get; }

        public bool CanGoBack => true;

        public UpdateCheckViewModel(ValtedorSettingsStore valtedorSettingsStore, IValtedorService valtedorService)
        {
            ValtedorSettingsStore = valtedorSettingsStore;
            _valtedorService = valtedorService;
            _downloadClient = new WebClient();
            _downloadClient.DownloadFileCompleted += DownloadFileCompleted;
            _downloadClient.DownloadProgressChanged += ProgressChanged;

            // CheckUpdates is not awaited, so the constructor returns at once while the check runs
            // on the thread pool.
            Task.Run(CheckUpdates);
        }

        async void CheckUpdates() => await _valtedorService.CheckForUpdatesAsync();

        async void ExecuteUpdateCommand()
        {
            // A true ShowProgress means a download is still running, so repeated clicks are
            // ignored until the completion handler resets it.
            if (ShowProgress || string.IsNullOrWhiteSpace(ValtedorSettingsStore.AboutValtedor.DownloadUrl))
            {
                return;
            }

            ErrorMessage = string.Empty;
            ShowProgress = true;
            // The bar starts at 5, and ProgressChanged drops reports below 5, so the bar never
            // moves back once started.
            DownloadProgress = 5;
            // The first comma-separated entry containing the bitness tag wins, and Contains is
            // case-sensitive. For example, with "a/setup-x64.msi,a/setup-x86.msi" a 64-bit OS gets
            // the first entry and a 32-bit OS gets the second.
            var installerUrl = ValtedorSettingsStore.AboutValtedor.DownloadUrl.Split(',').FirstOrDefault(url => Environment.Is64BitOperatingSystem
                                                                           ? url.Contains("x64") : url.Contains("x86"));
            if (installerUrl == null)
            {
                ShowProgress = false;
                ErrorMessage = "Download Failed.";
                return;
            }

            // The file name comes from the URL, so the example above saves to the
            // Valtedor\Downloads folder under local app data as setup-x64.msi.
            _installerFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Valtedor\\Downloads", Path.GetFileName(installerUrl));
            Logger.LogInfo("FileName:" + _installerFile);

            if (File.Exists(_installerFile))
            {
                File.Delete(_installerFile);
            }

            // This creates the Downloads folder on the first run and does nothing if it already
            // exists.
            Directory.GetParent(_installerFile).Create();
            // The call returns at once, and the result arrives later through
            // DownloadFileCompleted.
            _downloadClient.DownloadFileAsync(new Uri(installerUrl), _installerFile);
        }

        void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Progress is reset before any branch, so every outcome re-enables the command.
            ShowProgress = false;
            DownloadProgress = 0;
            if (e.Cancelled || e.Error != null)
            {
                Logger.LogError("Download Failed.", e.Error);
                // A cancelled download may carry no Error, and then the message ends after
                // "Download Failed. ".
                ErrorMessage = "Download Failed. " + e.Error?.Message;
                return;
            }

            // An installer whose signature does not verify was replaced or altered on its way.
            if (!TelroTor.WinApi.IsSignatureTrusted(_installerFile))
            {
                Logger.LogError("Installer signature not trusted.");
                ErrorMessage = "Download Failed.";
                return;
            }

            Logger.LogInfo("Download Completed. Launching installer");
            Process.Start(_installerFile);
        }

        void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage < 5)
            {
                return;
            }

            DownloadProgress = e.ProgressPercentage;
        }

        public override void Dispose()
        {
            Logger.LogInfo("Dispose");
            base.Dispose();
            // The pending download is cancelled before the handlers are detached and the client is
            // disposed.
            _downloadClient?.CancelAsync();
            _downloadClient.DownloadFileCompleted -= DownloadFileCompleted;
            _downloadClient.DownloadProgressChanged -= ProgressChanged;
            _downloadClient?.Dispose();
        }
    }
}
