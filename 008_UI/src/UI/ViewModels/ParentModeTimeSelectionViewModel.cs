/*
 * Lets the user choose how long parent mode lasts: 30 minutes, an hour, or a custom
 * hours-and-minutes entry. The enable command first checks that the logged-in user still has a
 * child profile. It then turns the choice into an absolute end time via DateTimeUtils and asks the
 * service to enable parent mode. On success it navigates to the enabled screen. ApiInProgress
 * blocks repeat clicks, and ErrorMessage carries input or service errors back to the view.
 */
using Valtedor.Commands;
using Valtedor.Interfaces;
using Valtedor.Mvvm;
using Valtedor.Results;
using Valtedor.Service;
using Valtedor.Stores;
using Valtedor.Utils;
using System;
using System.ComponentModel.DataAnnotations;
using UI.Models;
using static UI.Models.ParentMode;

namespace UI.ViewModels
{
    class ParentModeTimeSelectionViewModel : InputValidationViewModelBase, INeedMenuVisibility, ISupportNavigateBack
    {
        private ParentModeType _selectedParentModeType;
        private string _errorMessage;
        private bool _apiInProgress;
        private DelegateCommand _enableParentModeCommand;
        private readonly ValtedorSettingsStore valtedorSettingsStore;
        private readonly IValtedorService _valtedorService;
        private readonly IDialogNavigationService<ParentModeFilterDisabledDialogViewModel> parentModeFilterDisabledDialog;
        private readonly INavigationService<ParentModeEnabledViewModel> _parentModeEnabledNavigationService;

        public bool IsVisible => true;
        /// <summary>
        /// Hours and Minutes are marked Required, but the command itself also accepts blank text
        /// and treats it as zero.
        /// </summary>
        [Required]
        public string Hours { get; set; }
        [Required]
        public string Minutes { get; set; }
        public DelegateCommand EnableParentModeCommand => _enableParentModeCommand ?? (_enableParentModeCommand = new DelegateCommand(ExecuteEnableParentModeCommand));
        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }
        public bool ApiInProgress
        {
            get => _apiInProgress;
            set => SetProperty(ref _apiInProgress, value);
        }
        public ParentModeType SelectedParentModeType
        {
            get => _selectedParentModeType;
            set => SetProperty(ref _selectedParentModeType, value);
        }
        public bool CanGoBack => true;

        public ParentModeTimeSelectionViewModel(ValtedorSettingsStore valtedorSettingsStore, IValtedorService valtedorService, IDialogNavigationService<ParentModeFilterDisabledDialogViewModel> parentModeFilterDisabledDialog, INavigationService<ParentModeEnabledViewModel> parentModeEnabledNavigationService)
        {
            // Thirty minutes is the preselected choice.
            SelectedParentModeType = ParentModeType.Mins30;
            this.valtedorSettingsStore = valtedorSettingsStore;
            _valtedorService = valtedorService;
            this.parentModeFilterDisabledDialog = parentModeFilterDisabledDialog;
            _parentModeEnabledNavigationService = parentModeEnabledNavigationService;
        }

        private async void ExecuteEnableParentModeCommand()
        {
            // Clears any message left from an earlier attempt.
            ErrorMessage = string.Empty;

            // A null child profile means the filter is already off for this user, so a dialog
            // explains that and nothing is sent.
            if (valtedorSettingsStore.WindowsAccounts.Find((account) => account.SID == WindowsUtils.GetLoggedInUserSID()).ValtedorChildProfile == null)
            {
                Logger.LogInfo($"Filter already disabled for current user {WindowsUtils.GetLoggedInUserSID()}.");
                await parentModeFilterDisabledDialog.Show();
                return;
            }

            // Drops a second click while a request is still running.
            if (ApiInProgress)
                return;

            ApiInProgress = true;

            // The variable ends up holding an absolute timestamp from DateTimeUtils, not a count
            // of minutes.
            long intervalInMins = 0;
            // A type outside these three cases leaves the value at 0.
            switch (SelectedParentModeType)
            {
                case ParentModeType.Mins30:
                    intervalInMins = DateTimeUtils.ToUnixTimestamp(DateTime.Now.AddMinutes(30));
                    break;
                case ParentModeType.Hour:
                    intervalInMins = DateTimeUtils.ToUnixTimestamp(DateTime.Now.AddMinutes(60));
                    break;
                case ParentModeType.Custom:
                    int hours = 0, minutes = 0;
                    // Blank fields count as zero, so hours "2" with empty minutes gives 120
                    // minutes, and empty hours with minutes "45" gives 45.
                    bool isNumber = (string.IsNullOrWhiteSpace(Hours) || int.TryParse(Hours, out hours))
                                    && (string.IsNullOrWhiteSpace(Minutes) || int.TryParse(Minutes, out minutes));

                    // Text that is no whole number, and zero total time, are rejected. The busy
                    // flag is reset here because this path returns early.
                    if (!isNumber || (hours == 0 && minutes == 0))
                    {
                        ErrorMessage = "Please enter valid time";
                        ApiInProgress = false;
                        return;
                    }
                    Logger.LogInfo($"EndTimeCustom:{DateTime.Now.AddMinutes((hours * 60) + minutes)}");
                    // Example: hours 1 and minutes 15 add 75 minutes to the current local time
                    // before conversion.
                    intervalInMins = DateTimeUtils.ToUnixTimestamp(DateTime.Now.AddMinutes((hours * 60) + minutes));
                    break;
            }

            Logger.LogInfo($"Interval Minutes:{intervalInMins}");
            // The ParentMode sent carries both the chosen type and the computed end time.
            var result = await _valtedorService.EnableParentModeAsync(new ParentMode(SelectedParentModeType, intervalInMins));
            if (result.Success)
            {
                // The busy flag stays set here because the view moves away from this screen.
                _parentModeEnabledNavigationService.Navigate();
                return;
            }
            else
            {
                // Only error results carry a message; any other failed result leaves ErrorMessage
                // empty.
                if (result is IErrorResult errorResult)
                    ErrorMessage = errorResult.Message;
            }
            ApiInProgress = false;
        }
    }
}
