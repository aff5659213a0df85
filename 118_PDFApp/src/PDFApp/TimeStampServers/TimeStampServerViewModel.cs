/*
 * Holds the editable fields of one time-stamp server and serves as the DataContext of the server
 * dialog. It can be created empty, from a stored TimeStampServer or as a copy of another view
 * model, and every constructor first creates the OK and Cancel commands. Ok checks Name, then URL,
 * stops at the first blank one, sets its invalid flag and shows an error. DialogResult is set to
 * true only when both fields pass; Cancel sets it to false.
 */
using System.Windows;
using System.Windows.Input;
using OfficeSuite.Localization;
using Prism.Commands;
using Prism.Mvvm;

using MiraLor;
using MiraLor.Models;

namespace PDFApp.TimeStampServers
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

        #region public methods

        public TimeStampServerViewModel()
        {
            this.InitCommands();
        }

        /// <summary>
        /// Copies the four persisted fields from the stored model; the validation flags and
        /// DialogResult start at their defaults.
        /// </summary>
        public TimeStampServerViewModel(TimeStampServer server)
        :this()
        {
            this.Name = server.Name;
            this.URL = server.URL;
            this.IsDefault = server.IsDefault;
            this.RequiresLogon = server.RequiresLogon;
        }

        /// <summary>
        /// Used by the settings view model to make an independent editing copy, so changes in the
        /// dialog don't reach the listed entry until it is confirmed.
        /// </summary>
        public TimeStampServerViewModel(TimeStampServerViewModel other)
            : this()
        {
            this.Name = other.Name;
            this.URL = other.URL;
            this.IsDefault = other.IsDefault;
            this.RequiresLogon = other.RequiresLogon;
        }

        public bool? DialogResult
        {
            get
            {
                return this.dialogResult;
            }
            set
            {
                this.SetProperty(ref this.dialogResult, value);
            }
        }

        public bool IsNameInvalid
        {
            get
            {
                return this.isNameInvalid;
            }
            set
            {
                this.SetProperty(ref this.isNameInvalid, value);
            }
        }

        public bool IsURLInvalid
        {
            get
            {
                return this.isURLInvalid;
            }
            set
            {
                this.SetProperty(ref this.isURLInvalid, value);
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.SetProperty(ref this.name, value);
            }
        }

        public string URL
        {
            get
            {
                return this.url;
            }
            set
            {
                this.SetProperty(ref this.url, value);
            }
        }

        public bool IsDefault
        {
            get
            {
                return this.isDefault;
            }
            set
            {
                this.SetProperty(ref this.isDefault, value);
            }
        }

        public bool RequiresLogon
        {
            get
            {
                return this.requiresLogon;
            }
            set
            {
                this.SetProperty(ref this.requiresLogon, value);
            }
        }

        public ICommand CancelCommand
        {
            get { return this.cancelCommand; }
        }

        public ICommand OkCommand
        {
            get { return this.okCommand; }
        }
        #endregion

        #region private methods
        private void InitCommands()
        {
            this.cancelCommand = new DelegateCommand(() => { this.DialogResult = false; });
            this.okCommand = new DelegateCommand(this.Ok);
        }

        /// <summary>
        /// Both flags are reset first so a flag left from an earlier failed attempt is cleared.
        /// Because each check returns early, at most one flag is set at a time, and a blank name
        /// hides any URL problem until the name is filled in.
        /// </summary>
        private void Ok()
        {
            this.IsNameInvalid = false;
            this.IsURLInvalid = false;
            if (!this.IsEntryValid(Name))
            {
                IsNameInvalid = true;
                return;
            }

            if (!IsEntryValid(URL))
            {
                IsURLInvalid = true;
                return;
            }

            this.DialogResult = true;
        }

        /// <summary>
        /// Null, empty and whitespace-only text are rejected. The same localized message and title
        /// go to GaldeTix.Show whether Name or URL failed, and only the flags set in Ok tell them
        /// apart.
        /// </summary>
        private bool IsEntryValid(string entry)
        {
            bool notEmpty = !string.IsNullOrWhiteSpace(entry);
            if (!notEmpty)
            {
                GaldeTix.Show(LocalizersRegistry.Localize("TimeStampNameURLErrorMessage"), LocalizersRegistry.Localize("TimeStampServerError_Title"));
            }
            return notEmpty;
        }
        #endregion
    }
}
