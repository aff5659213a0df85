/*
 * Represents one checkbox row in the pivot field filter list. Each row holds its display text, a
 * three-state check value and its position among the rows. When IsChecked changes through its
 * property, the row passes the old and new values to the owning PivotFieldFilterViewModel. The
 * owner keeps the checked and unchecked counts and updates the select-all row. The owner is held
 * through a weak reference, so a row does not keep it alive, and the update is skipped once it has
 * been collected. SelectAllPivotFieldFilter is the header row: it has a fixed automation id,
 * cannot be used with select-only, and lets the owner set its state through SetChecked.
 */
using ExcelLibInterop;
using OfficeSuite.Localization.Resources;
using System;

namespace Spreadsheet.ViewModels.Dialogs
{
    public class PivotFieldFilter : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Weak, so the rows never keep the owning view model alive.
        /// </summary>
        protected System.WeakReference<PivotFieldFilterViewModel> _vm;
        protected bool? _isChecked;
        string _displayText;

        internal PivotFieldFilter(PivotFieldFilterViewModel vm, bool? isChecked, String stringid)
        {
            _vm = new System.WeakReference<PivotFieldFilterViewModel>(vm);
            _isChecked = isChecked;
            DisplayText = stringid;
        }


        /// <summary>
        /// Read by the can-execute check of the owner's SelectOnlyCommand; the select-all row
        /// overrides this to false.
        /// </summary>
        public virtual bool CanSelectOnly
        {
            get { return true; }

        }
        public string DisplayText
        {
            get
            {
                return _displayText;
            }
            set
            {
                if (value != _displayText)
                {
                    _displayText = value;
                    RaisePropertyChanged("DisplayText");
                }
            }
        }

        /// <summary>
        /// Example: the third value row has Position 3 and gets "FilterValueCheckBox3"; a row left
        /// at Position 0 gets null.
        /// </summary>
        public virtual String AutomationId
        {
            get
            {
                if (Position > 0)
                    return "FilterValueCheckBox" + Position.ToString();
                else
                    return null;
            }
        }

        internal int Position
        {
            get;set;
        }

        /// <summary>
        /// The old value is kept before it is overwritten so the owner can take it out of its
        /// counts. The owner is told before this row raises its own notification.
        /// </summary>
        public virtual bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value != _isChecked)
                {
                    var old = _isChecked;
                    _isChecked = value;
                    PivotFieldFilterViewModel vm;
                    if (_vm.TryGetTarget(out vm))
                    {
                        vm.SetCheckState(this, old, value);
                    }
                    RaisePropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// Rows are flat: no children and HasChild always false.
        /// </summary>
        public System.Collections.Generic.List<MultiChoiceData> Children
        {
            get { return null; }
        }

        public bool HasChild
        {
            get { return false; }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string v)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(v));
        }
    }


    class SelectAllPivotFieldFilter : PivotFieldFilter
    {
        public override string AutomationId
        {
            get
            {
                return "SelectAllCheckBox";
            }
        }
        internal SelectAllPivotFieldFilter(PivotFieldFilterViewModel vm, bool? isChecked) : base(vm, isChecked, OfficeStrings.SelectAllValue)
        {

        }

        public override bool CanSelectOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Lets the owner change the header without its binding. A true or false value makes the
        /// owner apply that value to every visible row, while null changes only this row.
        /// </summary>
        internal void SetChecked(bool? value)
        {
            if (value != _isChecked)
            {
                var old = _isChecked;
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
                PivotFieldFilterViewModel model;
                if (_vm.TryGetTarget(out model))
                {
                    model.SetCheckState(this, old, value);
                }
            }
        }
    }
}
