/*
 * Extends the find view model with replace state and commands backed by an IReplaceControlAdapter.
 * Whether replacing is allowed comes from the adapter's CanReplace combined with the base class's
 * IsFindEnabled. The constructor subscribes to the adapter's change event and to this object's own
 * PropertyChanged, so a change in either input re-announces IsReplaceEnabled. The replace commands
 * call the adapter and store the returned task in the base class's FindOperation.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using OperationResult = System.Threading.Tasks.Task;

namespace MiraLor
{
    public class ReplaceControlViewModel : FindControlViewModel
    {
        private static readonly string IsReplaceDisplayedProperty = "IsReplaceDisplayed";
        private static readonly string IsSearchOptionsCollapsedProperty = "IsSearchOptionsCollapsed";

        private bool _doReplace = false;
        private bool _isSearchOptionsCollapsed = false;
        private string _replaceText = null;
        
        private DelegateCommand _replaceCommand = null;
        private DelegateCommand _replaceAllCommand = null;

        /// <summary>
        /// The adapter goes to the base constructor and is also kept here as the replace-capable
        /// type. Its event is subscribed to immediately, so the adapter must be non-null at
        /// construction.
        /// </summary>
        public ReplaceControlViewModel(IReplaceControlAdapter replaceApplicationAdapter)
            : base(replaceApplicationAdapter)
        {
            ReplaceTextItems = new BindingList<string>();
            this.ReplaceApplicationAdapter = replaceApplicationAdapter;
            this.ReplaceApplicationAdapter.CanReplaceChanged +=
                new CanReplaceChanged(this.ReplaceControlViewModel_CanReplaceChanged);
            this.PropertyChanged += new PropertyChangedEventHandler(this.ReplaceControlViewModel_PropertyChanged);
        }

        #region public properties

        /// <summary>
        /// Changing DoReplace announces IsReplaceDisplayed, not DoReplace itself; assigning the
        /// current value raises nothing.
        /// </summary>
        public bool DoReplace
        {
            get
            {
                return _doReplace;
            }

            set
            {
                if (_doReplace != value)
                {
                    this._doReplace = value;
                    NotifyPropertyChanged(IsReplaceDisplayedProperty);
                }
            }
        }

        /// <summary>
        /// Evaluates to Visible when DoReplace is true and Collapsed otherwise; the setter discards
        /// whatever it is given.
        /// </summary>
        public Visibility IsReplaceDisplayed
        {
            get
            {
                return DoReplace ? Visibility.Visible : Visibility.Collapsed;
            }

            set
            {
                //ignore this set, is a one way bind
            }
        }

        public string ReplaceText
        {
            get
            {
                return _replaceText;
            }

            set
            {
                // Null assignments are ignored, so once text is set it can be changed but not
                // cleared back to null. Assigning an equal value raises no notification.
                if (value != null && this._replaceText != value)
                {
                    this._replaceText = value;
                    NotifyPropertyChanged("ReplaceText");
                }
            }
        }

        public bool IsSearchOptionsCollapsed 
        { 
            get { return _isSearchOptionsCollapsed; }
            set
            {
                _isSearchOptionsCollapsed = value;
                NotifyPropertyChanged(IsSearchOptionsCollapsedProperty);
            }
        }

        /// <summary>
        /// Both CanReplace and IsFindEnabled must be true; if either is false, replacing is
        /// disabled.
        /// </summary>
        public bool IsReplaceEnabled => this.ReplaceApplicationAdapter.CanReplace && IsFindEnabled;

        /// <summary>
        /// The command is created on first access and then reused, so every binding sees the same
        /// instance. Its can-execute test looks only at the adapter's CanReplace, not at
        /// IsFindEnabled.
        /// </summary>
        public ICommand ReplaceCommand => _replaceCommand ??= new DelegateCommand(ExecuteReplace, CanReplace);

        public ICommand ReplaceAllCommand => _replaceAllCommand ??= new DelegateCommand(ExecuteReplaceAll, CanReplace);

        public BindingList<string> ReplaceTextItems { get; set; }

        protected IReplaceControlAdapter ReplaceApplicationAdapter { get; set; }

        #endregion

        #region public methods
        public void ExecuteReplace(object param)
        {
            if (this.ReplaceApplicationAdapter != null)
            {
                // The returned task is stored in the base FindOperation property, replacing
                // whatever operation was stored there before.
                OperationResult operationResult = this.ReplaceApplicationAdapter.ReplaceNext();
                FindOperation = operationResult;
            }
        }

        public void ExecuteReplaceAll(object param)
        {
            if (this.ReplaceApplicationAdapter != null)
            {
                OperationResult operationResult = this.ReplaceApplicationAdapter.ReplaceAll();
                FindOperation = operationResult;
            }
        }

        #endregion

        #region private methods

        private bool CanReplace(object a)
        {
            return this.ReplaceApplicationAdapter.CanReplace;
        }
        #endregion

        #region events

        private void ReplaceControlViewModel_CanReplaceChanged()
        {
            NotifyPropertyChanged(nameof(IsReplaceEnabled));
        }

        /// <summary>
        /// Listens to this object's own notifications, so whenever IsFindEnabled is announced, the
        /// dependent IsReplaceEnabled is announced as well.
        /// </summary>
        private void ReplaceControlViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsFindEnabled))
            {
                NotifyPropertyChanged(nameof(IsReplaceEnabled));
            }
        }

        #endregion
    }
}
