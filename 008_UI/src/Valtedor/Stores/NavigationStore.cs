using Valtedor.Commands;
using Valtedor.Interfaces;
using Valtedor.Mvvm;
using Valtedor.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using UI;

namespace Valtedor.Stores
{
    /// <summary>
    /// Holds the current screen and back history, and ends the session after five idle minutes.
    /// </summary>
    public class NavigationStore : BindableBase
    {
        // if the session is going to be idle for 5 mins, then expire the session
        private DateTime LastNavigatedAt;
        private DispatcherTimer sessionTimer;
        private const int SESSION_EXPIRY_INTERVAL_MINS = 5;

        public NavigationStore()
        {
            // Checks every 30 seconds, so expiry fires up to 30 seconds after the five-minute
            // mark.
            sessionTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 30) };
            sessionTimer.Tick += SessionTimer_Tick;
            sessionTimer.Start();
        }

        private void SessionTimer_Tick(object sender, EventArgs e)
        {
            // Until the first navigation LastNavigatedAt is DateTime.MinValue, so a tick before
            // then expires the session at once.
            if (DateTime.Now.Subtract(LastNavigatedAt).TotalMinutes > SESSION_EXPIRY_INTERVAL_MINS)
            {
                Logger.LogInfo("Session Expired");

                var app = System.Windows.Application.Current as App;
                // Assumes the current application is App; any other type gives a null reference
                // here.
                app.OnSessionExpired();
            }
        }

        private ViewModelBase _currentViewModel;

        /// <summary>
        /// Current View model for the navigation stack (App only has a single main window
        /// & the ViewModel will be navigated within the Main Window.
        /// </summary>
        public ViewModelBase CurrentViewModel
        {
            get { return _currentViewModel; }
            // Every switch disposes the outgoing view model, unless the back stack still holds
            // it, and resets the idle clock.
            private set
            {
                // Dispose when the view is switched
                if (!NavBackStack.Contains(_currentViewModel))
                    _currentViewModel?.Dispose();
                SetProperty(ref _currentViewModel, value);
                LastNavigatedAt = DateTime.Now;

                var menuView = value as INeedMenuVisibility;
                // Menu and back visibility follow the incoming view model's interfaces and default
                // to false.
                IsMenuVisible = (menuView != null && menuView.IsVisible);

                var navView = value as ISupportNavigateBack;
                CanGoBack = (navView != null && navView.CanGoBack);
            }
        }

        private bool _isMenuVisible;
        /// <summary>
        /// When true, some UI may show the Menu navigation that's hosted in this App.
        /// </summary>
        public bool IsMenuVisible
        {
            get { return _isMenuVisible; }
            set { SetProperty(ref _isMenuVisible, value); }
        }

        private List<ViewModelBase> NavBackStack = new List<ViewModelBase>();

        private bool _canGoBack;

        public bool CanGoBack
        {
            get { return _canGoBack; }
            set { SetProperty(ref _canGoBack, value); }
        }

        private DelegateCommand _navigateBackCommand;
        public DelegateCommand NavigateBackCommand
        {
            get
            {
                return _navigateBackCommand ??
                    (_navigateBackCommand = new DelegateCommand(ExecuteNavigateBackCommand));
            }
        }

        private void ExecuteNavigateBackCommand()
        {
            // we need to keep at least the first ViewModel in the stack.
            if (NavBackStack.Count > 1)
            {
                // The setter disposes the view model that was current, once it is off the stack.
                NavBackStack.RemoveAt(NavBackStack.Count - 1);
                CurrentViewModel = NavBackStack[NavBackStack.Count - 1];
            }
        }

        /// <summary>
        /// Navigate to the given destination
        /// Either through menu navigation or when a Dialog is finished. (PLEASE do not use this from Deep ViewModels
        /// 
        /// </summary>
        /// <param name="destination">Destination ViewModel</param>
        public void NavigateTo(ViewModelBase destination)
        {
            // if same class, then return.
            if (CurrentViewModel != null && destination.GetType() == CurrentViewModel.GetType())
                return;

            // if currently navigated view does not support navigate back (Child views do not support), clear the 
            // back stack until first screen.
            if (!(destination is ISupportNavigateBack))
            {
                // Disposes every entry but the current view model, which the setter disposes,
                // before the stack is cleared.
                foreach (var d in NavBackStack) if (d != CurrentViewModel) d.Dispose(); // cleanup
                NavBackStack.Clear();
            }

            // add this ViewModel to incase If a child view comes up & wants to naivgate back.
            NavBackStack.Add(destination);
            // Now set the new destination & raise property changed.
            CurrentViewModel = destination;
        }
    }
}
