/*
 * Keeps an observable list of pivot-field items in step with the model's field data. Existing
 * items are reused in place and surplus ones are trimmed, so bound views see as few collection
 * changes as possible. UpdateFromModel is the only code that writes the list, and GetField looks
 * items up by name.
 */
using ExcelLibInterop;
using System;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace Spreadsheet.ViewModels.SideBars.PivotTables
{
    public class AllFieldsViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public AllFieldsViewModel(FieldsViewModel Parent)
        {
            this.parent = Parent;
        }

        private FieldsViewModel parent;

        private ObservableCollection<PivotField> pivot_fields = new ObservableCollection<PivotField>();
        public ObservableCollection<PivotField> PivotFields
        {
            get
            {
                return pivot_fields;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }


        /// <summary>
        /// Items are matched to model fields by position. With three fields and five existing
        /// items, items 0 to 2 are re-set with indices 0, 1 and 2, and items 3 and 4 are removed.
        /// Each item gets its zero-based position and the shared toggle command. A null data leaves
        /// the list untouched.
        /// </summary>
        internal void UpdateFromModel(PivotBuildUIData data, ICommand toggleField)
        {
            if (data != null)
            {
                int idx = 0;
                foreach (var item in data.FieldsData)
                {
                    if (idx == PivotFields.Count)
                    {
                        PivotFields.Add(new PivotField());
                    }
                    PivotFields[idx].Set(item, (uint)idx, toggleField);
                    idx++;
                }
                // RemoveAt always uses idx because every removal shifts the next surplus item down
                // into that slot.
                while(idx < PivotFields.Count)
                {
                    PivotFields.RemoveAt(idx);
                }
            }
        }

        /// <summary>
        /// Returns the first item whose Name equals the argument, or null when none matches. Later
        /// duplicates are never returned.
        /// </summary>
        internal PivotField GetField(string field_name)
        {
            var list = PivotFields.Where(c => c.Name == field_name).ToList();
            if (list.Count == 0)
            {
                return null;
            }
            return list.First();
        }
    }

    
}
