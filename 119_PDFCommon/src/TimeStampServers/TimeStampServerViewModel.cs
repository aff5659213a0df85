/*
 * Holds one time-stamp server's name, URL, default flag and logon requirement. It serves both as a
 * list entry in the settings view model and as the DataContext of the server dialog. The copy
 * constructors fill the properties from a stored model or from another view model, so a dialog can
 * edit a copy. Ok validates the name, then the URL. It flags the first blank field and only sets
 * DialogResult true when both are filled; Cancel sets it false.
 */
using MiraLor;
using MiraLor.Models;
using OfficeSuite.Localization;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;
using Prism.Mvvm;
using System.Windows.Input;

namespace PDFCommon.TimeStampServers
{
    public class TimeStampServerViewModel : BindableBase
    {
        private string name;
        private string url;
        private bool isDefault;
        private bool requiresLogon;
        private bool? dialogResult;
        private bool isNameInvalid;
        private bool isURLInvalid;

        private DelegateCommand cancelCommand;
        private DelegateCommand okCommand;

        public TimeStampServerViewModel()
        {
            InitCommands();
        }

        /// <summary>
        /// Copies the four stored fields; the dialog state and validation flags start at their
        /// defaults.
        /// </summary>
        public TimeStampServerViewModel(TimeStampServer server) : this()
        {
            Name = server.Name;
            URL = server.URL;
            IsDefault = server.IsDefault;
            RequiresLogon = server.RequiresLogon;
        }

        public TimeStampServerViewModel(TimeStampServerViewModel other) : this()
        {
            Name = other.Name;
            URL = other.URL;
            IsDefault = other.IsDefault;
            RequiresLogon = other.RequiresLogon;
        }
      
        public bool? DialogResult
        {
            get => dialogResult;
            set => SetProperty(ref dialogResult, value);
        }

        public bool IsNameInvalid 
        {
            get => isNameInvalid;
            set => SetProperty(ref isNameInvalid, value);
        }

        public bool IsURLInvalid 
        {
            get => isURLInvalid;
            set => SetProperty(ref isURLInvalid, value);
        }
                
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }
        public string URL
        {
            get => url;
            set => SetProperty(ref url, value);
        }
        public bool IsDefault
        {
            get => isDefault;
            set => SetProperty(ref isDefault, value);
        }        
        public bool RequiresLogon
        {
            get => requiresLogon;
            set => SetProperty(ref requiresLogon, value);
        }
        public ICommand CancelCommand => cancelCommand;
        public ICommand OkCommand => okCommand;

        private void InitCommands()
        {
            cancelCommand = new DelegateCommand(() => DialogResult = false);
            okCommand = new DelegateCommand(Ok);
        }

        private void Ok()
        {
            // Both flags are reset first so that a flag from an earlier attempt does not stay set
            // once the field is corrected.
            IsNameInvalid = false;
            IsURLInvalid = false;

            // Checks stop at the first failure, so a blank name hides a blank URL and only one
            // message box appears per click.
            if(!IsEntryValid(Name))
            {
                IsNameInvalid = true;
            }
            else if(!IsEntryValid(URL))
            {
                IsURLInvalid = true;
            } else
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// Treats null, empty and whitespace-only text as invalid. It also shows the error message
        /// as a side effect, so callers should not call it just to test a value.
        /// </summary>
        private bool IsEntryValid(string entry)
        {
            bool isNotEmptyOrWhiteSpace = !string.IsNullOrWhiteSpace(entry);

            if(!isNotEmptyOrWhiteSpace)
            {
                GaldeTix.Show(
                    LocalizersRegistry.Localize("TimeStampNameURLErrorMessage"),
                    LocalizersRegistry.Localize("TimeStampServerError_Title")
                );
            }
            
            return isNotEmptyOrWhiteSpace;
        }
    }
}
