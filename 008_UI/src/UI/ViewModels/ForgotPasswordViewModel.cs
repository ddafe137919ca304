/*
 * Asks the service to send a password-reset link to a validated email address, then shows the
 * link-sent screen with that address.
 */
using Valtedor.Commands;
using Valtedor.Interfaces;
using Valtedor.Mvvm;
using Valtedor.Results;
using Valtedor.Service;
using System.ComponentModel.DataAnnotations;

namespace UI.ViewModels
{
    class ForgotPasswordViewModel : InputValidationViewModelBase, ISupportNavigateBack
    {
        private string _email;
        /// <summary>
        /// Both attributes share one message, so an empty address and a malformed one show the same
        /// text.
        /// </summary>
        [Required(ErrorMessage = "Enter valid email")]
        [EmailAddress(ErrorMessage = "Enter valid email")]
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        private bool _apiInProgress;
        public bool ApiInProgress
        {
            get => _apiInProgress;
            set => SetProperty(ref _apiInProgress, value);
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        private DelegateCommand _sendLink;
        public DelegateCommand SendLink => _sendLink ?? (_sendLink = new DelegateCommand(ExecuteSendLink));

        private readonly IValtedorService _valtedorService;
        private readonly IParamNavigationService<string, ResetPasswordEmailSentViewModel> _navigateResetLinkSent;

        public bool CanGoBack => true;

        public ForgotPasswordViewModel(IValtedorService valtedorService, IParamNavigationService<string, ResetPasswordEmailSentViewModel> navigateResetLinkSent)
        {
            _valtedorService = valtedorService;
            _navigateResetLinkSent = navigateResetLinkSent;

        }

        /// <summary>
        /// Clears the previous error, then stops on a validation failure or while a request is
        /// pending.
        /// </summary>
        private async void ExecuteSendLink()
        {
            ErrorMessage = string.Empty;

            if (!Validate(nameof(Email), Email, null))
            {
                return;
            }

            if (ApiInProgress)
            {
                return;
            }

            ApiInProgress = true;
            Result result = await _valtedorService.ResetPasswordAsync(Email);
            // Cleared right after the await, so a later click works again whatever the outcome.
            ApiInProgress = false;

            if (result.Success)
            {
                _navigateResetLinkSent.Navigate(Email);
            }
            else if (result is IErrorResult errorResult)
            {
                ErrorMessage = errorResult.Message;
            }
        }
    }
}
