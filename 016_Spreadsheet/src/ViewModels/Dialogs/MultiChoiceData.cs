using System;
using System.ComponentModel;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// One check-box entry in an auto filter's choice list (SingleFilterViewModel), the form that
    /// the pivot filters' entries (PivotPageFilter, PivotFieldFilter) take; the blanks entry and the
    /// placeholder derive from it.
    /// </summary>
    public class MultiChoiceData : INotifyPropertyChanged
    {
        protected WeakReference<SingleFilterViewModel> _vm;
        protected bool? _isChecked;
        string _displayText;

        internal MultiChoiceData()
        {
        }

        internal MultiChoiceData(SingleFilterViewModel vm, bool? isChecked, string stringid)
        {
            _vm = new WeakReference<SingleFilterViewModel>(vm);
            _isChecked = isChecked;
            DisplayText = stringid;
        }

        public virtual bool CanSelectOnly
        {
            get { return true; }
        }

        public string DisplayText
        {
            get { return _displayText; }
            set
            {
                if (value != _displayText)
                {
                    _displayText = value;
                    RaisePropertyChanged("DisplayText");
                }
            }
        }

        public virtual string AutomationId
        {
            get { return null; }
        }

        public virtual bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value != _isChecked)
                {
                    _isChecked = value;
                    RaisePropertyChanged("IsChecked");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string v)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(v));
        }
    }
}
