/*
 * Manages the editable list of time-stamp servers shown in the settings dialog. The constructor
 * wraps each stored server in a view model. New, edit, delete and default changes update that list
 * and then StoreChanges writes the whole list back to storage as fresh model objects.
 * OperationFinished tells the view how the dialog ended: Close and Continue set it true, Cancel
 * sets it false. At most one server is meant to be the default, and SetDefaultServer keeps that by
 * clearing the old one first.
 */
using MiraLor;
using MiraLor.Models;
using OfficeSuite.Localization;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace PDFCommon.TimeStampServers
{
    public class TimeStampServerSettingsViewModel : BindableBase
    {
        private TimeStampServerViewModel selectedServer;
        private bool? operationFinished;

        private DelegateCommand closeCommand;
        private DelegateCommand newServerCommand;
        private DelegateCommand editServerCommand;
        private DelegateCommand deleteServerCommand;
        private DelegateCommand clearDefaultServerCommand;        
        private DelegateCommand setDefaultServerCommand;
        private DelegateCommand continueCommand;
        private DelegateCommand cancelCommand;

        private ITimeStampServersSettings serverStorage;        
        
        public TimeStampServerSettingsViewModel(ITimeStampServersSettings serverStorage)
        {
            if (serverStorage is null)
            {
                throw new ArgumentNullException("TimeStampStorage can not be null!");
            }

            // Commands are built before SelectedServer is first assigned, so the Edit and Delete
            // commands that observe it are already in place.
            InitCommands();
            this.serverStorage = serverStorage;

            Servers = new ObservableCollection<TimeStampServerViewModel>(serverStorage.Servers.Select(model => new TimeStampServerViewModel(model)));
            SelectedServer = Servers?.FirstOrDefault();
        }

        public ObservableCollection<TimeStampServerViewModel> Servers { get; private set; }

        public TimeStampServerViewModel SelectedServer
        {
            get => selectedServer;
            set => SetProperty(ref selectedServer, value);
        }

        public bool? OperationFinished
        {
            get => operationFinished;
            private set => SetProperty(ref operationFinished, value);
        }

        public ICommand CloseCommand => closeCommand;
        public ICommand NewServerCommand => newServerCommand;
        public ICommand EditServerCommand => editServerCommand;
        public ICommand DeleteServerCommand => deleteServerCommand;
        public ICommand ClearDefaultServerCommand => clearDefaultServerCommand;
        public ICommand SetDefaultServerCommand => setDefaultServerCommand;
        public ICommand ContinueCommand => continueCommand;
        public ICommand CancelCommand => cancelCommand;

        private void InitCommands()
        {
            closeCommand = new DelegateCommand(Close);            
            continueCommand = new DelegateCommand(() => OperationFinished = true);
            cancelCommand = new DelegateCommand(() => OperationFinished = false);
            newServerCommand = new DelegateCommand(NewServer);

            editServerCommand = new DelegateCommand(EditServer, HasSelectedServer);
            editServerCommand.ObservesProperty(() => SelectedServer);

            deleteServerCommand = new DelegateCommand(DeleteServer, HasSelectedServer);            
            deleteServerCommand.ObservesProperty(() => SelectedServer);

            clearDefaultServerCommand = new DelegateCommand(ClearDefaultServer);            
            setDefaultServerCommand = new DelegateCommand(SetDefaultServer);
        }
        /// <summary>
        /// Shared CanExecute for edit and delete, re-checked whenever SelectedServer changes.
        /// </summary>
        private bool HasSelectedServer() => SelectedServer != null;
        private void SetDefaultServer()
        {
            // Clearing first keeps a single default. With a previous default, storage is written
            // twice, once after the clear and once after the set.
            ClearDefaultServer();
            if (SelectedServer != null)
            {
                SelectedServer.IsDefault = true;
                StoreChanges();
            }            
        }

        private void ClearDefaultServer()
        {
            // SingleOrDefault assumes at most one flagged server. It throws
            // InvalidOperationException if two are flagged and returns null if none are.
            TimeStampServerViewModel defaultServer = Servers.SingleOrDefault(s => s.IsDefault);

            if (defaultServer != null)
            {
                defaultServer.IsDefault = false;                
                StoreChanges();
            }            
        }

        private void DeleteServer()
        {
            if (SelectedServer != null)
            {
                Servers.Remove(SelectedServer);
                StoreChanges();
            }
        }

        private void EditServer()
        {
            string title = LocalizersRegistry.Localize("TimeStampServer_EditTitle");
            // The dialog edits a copy, so Cancel leaves the listed server untouched.
            TimeStampServerViewModel editedServer = new TimeStampServerViewModel(SelectedServer);
            TimeStampServerDialog dialog = new TimeStampServerDialog()
            {
                DataContext = editedServer,
                Title = title
            };

            if (dialog.ShowDialog() == true)
            {
                // Inserting the copy at the original index and then removing the original keeps
                // the position. For example, editing B in [A,B,C] gives [A,B',B,C] and then
                // [A,B',C].
                int selectedIndex = Servers.IndexOf(SelectedServer);

                Servers.Insert(selectedIndex, editedServer);
                Servers.Remove(SelectedServer);
                SelectedServer = editedServer;

                StoreChanges();
            }
        }

        private void NewServer()
        {
            string title = LocalizersRegistry.Localize("TimeStampServer_NewTitle");
            TimeStampServerViewModel newServer = new TimeStampServerViewModel();
            TimeStampServerDialog dialog = new TimeStampServerDialog()
            {
                DataContext = newServer,
                Title = title
            };

            if (dialog.ShowDialog() == true)
            {
                // New servers go to the top of the list and become the selection.
                Servers.Insert(0, newServer);
                SelectedServer = newServer;

                StoreChanges();
            }
        }

        private void Close()
        {
            OperationFinished = true;
        }

        private void StoreChanges()
        {
            // Replaces the stored list wholesale with new TimeStampServer objects built from the
            // current order and values; no view-model instance reaches storage.
            serverStorage.Servers = new List<TimeStampServer>(Servers.Select(vm => new TimeStampServer()
            {
                Name = vm.Name,
                URL = vm.URL,
                IsDefault = vm.IsDefault,
                RequiresLogon = vm.RequiresLogon
            }));
        }
    }
}
