/*
 * Edits the option list of a choice widget, such as a list box or a dropdown, through
 * WidgetEditView. Options mirrors the widget's list. Each edit command changes the widget, calls
 * RefreshOptions to reload the list, sets the selection and saves. The
 * preventWidgetSelectionChange flag keeps the reload itself from writing the selection back or
 * saving. Command availability is re-checked whenever SelectedIndex or Name changes, and, for
 * adding, whenever Options changes.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Prism.Commands;
using PDF.Controls.Annotations;

namespace PDFEditorApp.ViewModels
{
    public class WidgetOptionsChoiceBase : WidgetOptionsBase
    {
        private string name;
        private string exportValue;
        private int selectedIndex;
        private bool isCommitOnSelect;
        private bool isSortItems;
        /// <summary>
        /// True only while RefreshOptions runs.
        /// </summary>
        private bool preventWidgetSelectionChange;
        private ObservableCollection<string> options;

        public WidgetOptionsChoiceBase(WidgetEditView widgetEditView)
            : base(widgetEditView)
        {
            options = new ObservableCollection<string>();

            MoveUpOptionCommand = new DelegateCommand(MoveUpOption, CanMoveUpOption);
            MoveUpOptionCommand.ObservesProperty(() => SelectedIndex);
            MoveDownOptionCommand = new DelegateCommand(MoveDownOption, CanMoveDownOption);
            MoveDownOptionCommand.ObservesProperty(() => SelectedIndex);
            AddOptionCommand = new DelegateCommand(AddOption, CanAddOption);
            AddOptionCommand.ObservesProperty(() => Name);
            DeleteOptionCommand = new DelegateCommand(DeleteOption, CanDeleteOption);
            DeleteOptionCommand.ObservesProperty(() => SelectedIndex);
            EditOptionCommand = new DelegateCommand(EditOption, CanEditOption);
            EditOptionCommand.ObservesProperty(() => Name);
            EditOptionCommand.ObservesProperty(() => SelectedIndex);

            options.CollectionChanged += Options_CollectionChanged;
        }

        private void Options_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // CanAddOption depends on the list contents, which ObservesProperty cannot watch.
            AddOptionCommand.RaiseCanExecuteChanged();
        }

        private bool CanEditOption()
        {
            // Editing needs a selection and a name that no other option uses. For example, with
            // options A and B and B selected, "A" is refused, while "B" or "C" is allowed.
            int editOptionIndex = this.Options.IndexOf(this.Name);
            return this.SelectedIndex >= 0 && (editOptionIndex < 0 || editOptionIndex == this.SelectedIndex);
        }

        private void EditOption()
        {
            // Saves and reloads only when the widget reports that the edit succeeded.
            if (this.widgetEditView.EditOption(this.SelectedIndex, this.Name, this.ExportValue))
            {
                SaveChanges();
                RefreshOptions();
            }
        }

        public ObservableCollection<string> Options
        {
            get { return options; }
        }

        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        public string ExportValue
        {
            get { return exportValue; }
            set
            {
                SetProperty(ref exportValue, value);
            }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (SetProperty(ref selectedIndex, value))
                {
                    // Writes the selection to the widget and saves, unless a refresh is running or
                    // the widget already holds that index.
                    if (!preventWidgetSelectionChange && value != widgetEditView.SelectedOption)
                    {
                        widgetEditView.SelectedOption = value;
                        SaveChanges();
                    }
                }

                // Runs even when the index did not change, so reselecting an option reloads Name
                // and ExportValue; an index of -1 leaves them as they were.
                if (value >= 0)
                {
                    FillSelectedOptionNameAndExportValue();
                }
            }
        }

        private void FillSelectedOptionNameAndExportValue()
        {
            var name = Options[SelectedIndex];
            var exportValue = widgetEditView.GetOptionExportValue(this.SelectedIndex);

            // An export value equal to the name is shown as empty; for example, option Red
            // exporting Red shows an empty ExportValue. AddOption turns an empty value back into
            // null.
            if (name == exportValue)
            {
                exportValue = string.Empty;
            }

            Name = name;
            ExportValue = exportValue;
        }

        public bool IsSortItems
        {
            get { return isSortItems; }
            set
            {
                if (SetProperty(ref isSortItems, value))
                {
                    widgetEditView.IsSortItems = value;
                    // Only enabling sorting reloads the list, since the widget may reorder it
                    // then; disabling keeps the current order.
                    if (value)
                    {
                        RefreshOptions();
                    }
                    SaveChanges();
                }
            }
        }

        public bool IsCommitOnSelect
        {
            get { return isCommitOnSelect; }
            set
            {
                // Compares with the widget rather than the field, so the widget is written and
                // saved only when its value differs; the field is updated either way.
                if (this.widgetEditView.IsCommitOnSelect != value)
                {
                    this.widgetEditView.IsCommitOnSelect = value;
                    SaveChanges();
                }

                SetProperty(ref isCommitOnSelect, value);
            }
        }

        public DelegateCommand EditOptionCommand { get; }

        public DelegateCommand AddOptionCommand { get; }

        private void AddOption()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                // AddChoiceOption returns the new option's index. Setting SelectedIndex after the
                // refresh writes that index to the widget and loads the option's fields.
                int newIndex = widgetEditView.AddChoiceOption(Name, ExportValue == string.Empty ? null : ExportValue);
                RefreshOptions();
                SelectedIndex = newIndex;
                SaveChanges();
            }
        }

        private bool CanAddOption()
        {
            // Refuses a name that is already in the list, so duplicates cannot be added.
            return !Options.Contains(Name);
        }

        public DelegateCommand DeleteOptionCommand { get; }

        private void DeleteOption()
        {
            if (SelectedIndex >= 0)
            {
                // Selects the option before the deleted one. Deleting the first of several options
                // selects index 0, which holds the former second one; deleting the only option
                // leaves -1. For example, with A, B and C, deleting C selects B, and deleting A
                // also selects B, now at index 0.
                int selectedIndex = SelectedIndex - 1;
                if (selectedIndex < 0 && Options.Count > 1)
                {
                    selectedIndex = 0;
                }
                widgetEditView.DeleteOption(SelectedIndex);
                RefreshOptions();
                SelectedIndex = selectedIndex;
                SaveChanges();
            }
        }

        private bool CanDeleteOption()
        {
            return SelectedIndex >= 0;
        }

        public DelegateCommand MoveUpOptionCommand { get; }
        private bool CanMoveUpOption()
        {
            return SelectedIndex > 0;
        }

        private void MoveUpOption()
        {
            // The selection follows the moved option to its new index.
            if (SelectedIndex >= 0)
            {
                var moveUpIndex = SelectedIndex - 1;
                widgetEditView.MoveOption(SelectedIndex, SelectedIndex - 1);
                RefreshOptions();
                SelectedIndex = moveUpIndex;
                SaveChanges();
            }
        }

        public DelegateCommand MoveDownOptionCommand { get; }
        private bool CanMoveDownOption()
        {
            // Disabled for the last option and when nothing is selected.
            return SelectedIndex >= 0 && SelectedIndex < Options.Count - 1;
        }

        private void MoveDownOption()
        {
            if (SelectedIndex >= 0)
            {
                var moveDownIndex = SelectedIndex + 1;
                widgetEditView.MoveOption(SelectedIndex, SelectedIndex + 1);
                RefreshOptions();
                SelectedIndex = moveDownIndex;
                SaveChanges();
            }
        }

        public override void Init()
        {
            // The fields are set directly, so loading saves nothing; RefreshOptions also runs with
            // writes to the widget suppressed.
            RefreshOptions();

            this.selectedIndex = this.widgetEditView.SelectedOption;
            // If the widget has no selection and there is at least one option, the last option is
            // preselected here only, not in the widget, and its name and export value are loaded.
            if (this.selectedIndex < 0 && this.options.Count > 0)
            {
                selectedIndex = this.options.Count - 1;
                this.FillSelectedOptionNameAndExportValue();
            }

            this.isCommitOnSelect = this.widgetEditView.IsCommitOnSelect;
            this.isSortItems = this.widgetEditView.IsSortItems;
        }

        public void RefreshOptions()
        {
            // Set around the reload, so that restoring SelectedIndex from the widget neither
            // writes it back nor saves.
            preventWidgetSelectionChange = true;
            options.Clear();
            options.AddRange(widgetEditView.Options);
            SelectedIndex = widgetEditView.SelectedOption;
            preventWidgetSelectionChange = false;
        }
    }
}
