using System;
using MiraLor.DialogServices;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using Quarefen.PublisherStorage.EventArguments;
using Quarefen.PublisherStorage.Settings;

namespace MiraLor.Authentication
{
	/// <summary>
	/// Shows the log-in-again dialog once the SignedOutBecauseOfServerError setting is set and no
	/// user is logged in, then clears the flag.
	/// </summary>
	public class BrivoViaReauthenticationService:IDisposable
	{

        readonly ILoginAgainDialogService loginDialogService;
        readonly IPublisherSettingsStore publisherSettingsStorage;
        readonly IDispatcher dispatcher;
        readonly IBrivoViaService brivoViaService;

		bool started;
		bool disposed;
        bool loginUnderWay;

        public BrivoViaReauthenticationService(ILoginAgainDialogService loginDialogService, IPublisherSettingsStore publisherSettingsStorage, IDispatcher dispatcher, IBrivoViaService brivoViaService)
		{
			this.loginDialogService = loginDialogService ?? throw new ArgumentNullException(nameof(loginDialogService));
			this.dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
			this.brivoViaService = brivoViaService ?? throw new ArgumentNullException(nameof(brivoViaService));
			this.publisherSettingsStorage = publisherSettingsStorage ?? throw new ArgumentNullException(nameof(publisherSettingsStorage));
		}

		/// <summary>
		/// Starts listening for changes to the SignedOutBecauseOfServerError setting.
		/// If the setting was already the desired value before this service started, the login window will be shown.
		/// </summary>
		public void StartAndPromptReauthenticationIfNeeded()
        {
            //If it had already ran, do nothing.
            if (started)
            {
                return;
            }

            // Set before subscribing, so a second call can never attach the handler twice.
            started = true;

            publisherSettingsStorage.Changed += PublisherSettingsStorage_Changed;
            // Covers the case where the flag was already set before the handler was attached.
            CheckAndPromptReauthentication();
        }

        private void PublisherSettingsStorage_Changed(object sender, PublisherSetttingsEventArgs e)
        {
            //It's important to only check for Log in again this case,
            //because publisherSettingsStorage.Changed is raised for all changes in the settings
            //and the desired setting may not have been changed, and might prompt the log in again window in other unexpected cases
            if (e.Settings.SignedOutBecauseOfServerError)
            {
                
                // Can run on another thread so must dispatch it
                dispatcher.InvokeAsync(CheckAndPromptReauthentication);
            }
        }

        public void Stop()
        {
            publisherSettingsStorage.Changed -= PublisherSettingsStorage_Changed;
        }

        private void CheckAndPromptReauthentication()
        {
            if(publisherSettingsStorage.Read().SignedOutBecauseOfServerError)
            {
                ShowLoginAgainDialog();
            }
        }

        void ShowLoginAgainDialog()
        {
            // Guards against re-entry while the dialog is open, for example a nested dispatch
            // during its modal loop.
            if (loginUnderWay)
            {
                return;
            }

            // Re-read here because the flag may have been cleared between the dispatch and this
            // call.
            if(!publisherSettingsStorage.Read().SignedOutBecauseOfServerError)
            {
                return;
            }

            //if it is already logged in, skip
            if(brivoViaService.User.IsLogged)
            {
                return;
            }

            try
            {
                loginUnderWay = true;

                loginDialogService.ShowLogInAgainDialog();

                // Cleared only after the dialog returns; if showing it throws, the flag stays set
                // and the prompt can repeat.
                publisherSettingsStorage.Save(settings =>
                {
                    settings.SignedOutBecauseOfServerError = false;
                    return true;
                });
            }
            finally
            {
                // Reset in finally so an exception from the dialog or save does not block future
                // prompts.
                loginUnderWay = false;
            }

        }

		/// <summary>
		/// Stops and cleans up all resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Stops and cleans up all resources.
		/// </summary>
		/// <param name="disposing"> Whether this method was called from Dispose(). </param>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					// Unsubscribing is the only cleanup; started stays true, so the service cannot
					// be restarted after Dispose.
					Stop();

				}

				disposed = true;
			}
		}
	}
}
