/*
 * Backs a migration dialog that receives a username and password through Params. When accepted, it
 * hands both to the service's migration call. ApiInProgress stays true while the call runs so the
 * view can show a busy state.
 */
using Valtedor.Commands;
using Valtedor.Mvvm;
using Valtedor.Service;
using System;

namespace UI.ViewModels
{
    class FalconMigrationDialogViewModel : ViewModelBase
    {
        private readonly Params _parameters;
        private readonly IValtedorService _valtedorService;
        private bool _apiInProgress;
        private DelegateCommand _acceptCommand;

        public bool ApiInProgress
        {
            get => _apiInProgress;
            set => SetProperty(ref _apiInProgress, value);
        }

        public DelegateCommand AcceptCommand => _acceptCommand ?? (_acceptCommand = new DelegateCommand(ExecuteAcceptCommand));

        public FalconMigrationDialogViewModel(Params parameters, IValtedorService valtedorService)
        {
            _parameters = parameters;
            _valtedorService = valtedorService;
        }

        private async void ExecuteAcceptCommand()
        {
            ApiInProgress = true;
            await _valtedorService.MigrateToFalconAsync(_parameters.Username, _parameters.Password);
            ApiInProgress = false;
        }

        /// <summary>
        /// A parameter bag the caller fills before the dialog is created; both values are read only
        /// when Accept runs.
        /// </summary>
        public class Params
        {
            public string Username { get; set; }
            public string Password { get; set; }
        }
    }
}
