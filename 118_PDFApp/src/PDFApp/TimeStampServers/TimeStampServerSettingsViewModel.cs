/*
 * Backs the dialog that manages the list of time-stamp servers. Each stored TimeStampServer is
 * wrapped in a TimeStampServerViewModel, and every add, edit, delete or default change writes the
 * whole list back through StoreChanges. New and edited entries are filled in a
 * TimeStampServerDialog whose DataContext is a separate view model, so the list only changes when
 * that dialog returns true. OperationFinished is the result the view observes: Close and Continue
 * set it to true, Cancel to false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using OfficeSuite.Localization;

using MiraLor;
using MiraLor.Models;

namespace PDFApp.TimeStampServers
{
    public class TimeStampServerSettingsViewModel : BindableBase
    {
        private bool? operationFinished;
        private DelegateCommand closeCommand;
        private DelegateCommand newServerCommand;
        private DelegateCommand editServerCommand;
        private DelegateCommand deleteServerCommand;
        private DelegateCommand clearDefaultServerCommand;
        private DelegateCommand setDefaultServerCommand;
        private DelegateCommand continueCommand;
        private DelegateCommand cancelCommand;
        private TimeStampServerViewModel selectedServer;
        private ITimeStampServersSettings serverStorage;

        #region public members

        /// <summary>
        /// InitCommands runs before SelectedServer is first set, so the Edit and Delete commands
        /// already observe that property when the initial selection is made.
        /// </summary>
        public TimeStampServerSettingsViewModel(ITimeStampServersSettings serverStorage)
        {
            if (serverStorage == null)
            {
                throw new ArgumentNullException("TimeStampStorage can not be null!");
            }

            InitCommands();

            this.serverStorage = serverStorage;

            Servers = new ObservableCollection<TimeStampServerViewModel>(serverStorage.Servers.Select(model => new TimeStampServerViewModel(model)));
            // Selects the first server, or null when storage holds none, which leaves Edit and
            // Delete disabled.
            SelectedServer = Servers?.FirstOrDefault();
        }

        public ObservableCollection<TimeStampServerViewModel> Servers { get; private set; }

        public TimeStampServerViewModel SelectedServer
        {
            get
            {
                return this.selectedServer;
            }
            set
            {
                this.SetProperty(ref this.selectedServer, value);
            }
        }

        /// <summary>
        /// Null until a command finishes the dialog; only this class can set it.
        /// </summary>
        public bool? OperationFinished
        {
            get
            {
                return this.operationFinished;
            }
            private set
            {
                this.SetProperty(ref this.operationFinished, value);
            }
        }

        public ICommand CloseCommand
        {
            get { return this.closeCommand; }
        }

        public ICommand NewServerCommand
        {
            get { return this.newServerCommand; }
        }

        public ICommand EditServerCommand
        {
            get { return this.editServerCommand; }
        }

        public ICommand DeleteServerCommand
        {
            get { return this.deleteServerCommand; }
        }

        public ICommand ClearDefaultServerCommand
        {
            get { return this.clearDefaultServerCommand; }
        }

        public ICommand SetDefaultServerCommand
        {
            get { return this.setDefaultServerCommand; }
        }

        public ICommand ContinueCommand
        {
            get { return this.continueCommand; }
        }

        public ICommand CancelCommand
        {
            get { return this.cancelCommand; }
        }
        #endregion

        #region private members

        private void InitCommands()
        {
            this.closeCommand = new DelegateCommand(this.Close);
            this.continueCommand = new DelegateCommand(() => { this.OperationFinished = true; });
            this.cancelCommand = new DelegateCommand(() => { this.OperationFinished = false; });
            this.newServerCommand = new DelegateCommand(this.NewServer);
            // Edit and Delete can run only while a server is selected, and ObservesProperty
            // re-checks that each time SelectedServer changes.
            this.editServerCommand = new DelegateCommand(this.EditServer, this.HasSelectedServer);
            this.editServerCommand.ObservesProperty(() => this.SelectedServer);
            this.deleteServerCommand = new DelegateCommand(this.DeleteServer, this.HasSelectedServer);
            this.deleteServerCommand.ObservesProperty(() => this.SelectedServer);
            this.clearDefaultServerCommand = new DelegateCommand(this.ClearDefaultServer);
            this.setDefaultServerCommand = new DelegateCommand(this.SetDefaultServer);
        }

        private bool HasSelectedServer()
        {
            return this.SelectedServer != null;
        }

        /// <summary>
        /// Clears any existing default first, so at most one server is default after this runs.
        /// With nothing selected, the old default is still cleared and stored.
        /// </summary>
        private void SetDefaultServer()
        {
            this.ClearDefaultServer();
            if (SelectedServer != null)
            {
                this.SelectedServer.IsDefault = true;
                this.StoreChanges();
            }
        }

        private void ClearDefaultServer()
        {
            // SingleOrDefault relies on the list holding at most one default, the rule that
            // SetDefaultServer keeps.
            var oldDefaultServer = this.Servers.SingleOrDefault(s => s.IsDefault);
            if (oldDefaultServer != null)
            {
                oldDefaultServer.IsDefault = false;
                this.StoreChanges();
            }
        }

        private void DeleteServer()
        {
            if (this.SelectedServer != null)
            {
                this.Servers.Remove(this.SelectedServer);
                StoreChanges();
            }
        }

        /// <summary>
        /// Edits a copy so that cancelling leaves the listed server untouched. On OK the copy takes
        /// the original's position: for [A, B, C] with B selected at index 1, inserting gives [A,
        /// B', B, C], and removing B gives [A, B', C]. The selection then moves to the copy.
        /// SelectedServer still refers to B when Remove runs because it is reassigned only
        /// afterwards.
        /// </summary>
        private void EditServer()
        {
            var title = LocalizersRegistry.Localize("TimeStampServer_EditTitle");
            var editingCopy = new TimeStampServerViewModel(this.SelectedServer);
            var dialog = new TimeStampServerDialog();
            dialog.DataContext = editingCopy;
            dialog.Title = title;
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                var i = this.Servers.IndexOf(SelectedServer);
                this.Servers.Insert(i, editingCopy);
                this.Servers.Remove(SelectedServer);
                SelectedServer = editingCopy;
                StoreChanges();
            }
        }

        /// <summary>
        /// A confirmed new server goes to the top of the list and becomes the selection.
        /// </summary>
        private void NewServer()
        {
            var title = LocalizersRegistry.Localize("TimeStampServer_NewTitle");
            var @new = new TimeStampServerViewModel();
            var dialog = new TimeStampServerDialog();
            dialog.DataContext = @new;
            dialog.Title = title;
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                this.Servers.Insert(0, @new);
                SelectedServer = @new;
                StoreChanges();
            }
        }

        private void Close()
        {
            this.OperationFinished = true;
        }

        /// <summary>
        /// Copies the four stored fields of every row into fresh TimeStampServer objects in list
        /// order. The new list replaces the stored one through the settings setter.
        /// </summary>
        private void StoreChanges()
        {
            this.serverStorage.Servers = new List<TimeStampServer>(this.Servers.Select(vm => new TimeStampServer
            {
                Name = vm.Name,
                URL = vm.URL,
                IsDefault = vm.IsDefault,
                RequiresLogon = vm.RequiresLogon
            }));
        }

        #endregion
    }
}
