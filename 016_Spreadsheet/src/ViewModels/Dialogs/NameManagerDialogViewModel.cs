using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ExcelLibInterop;
using MiraLor;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>A defined name as the name manager lists it: its name, what it refers to, its scope's name and its comment.</summary>
    public class NameUIData
    {
        public NameUIData(NameData data)
        {
            InternalData = data;
            Range = data.RefersTo;
        }

        public NameData InternalData { get; }

        public string Name => InternalData.Name;

        /// <summary>What the name refers to, as the manager's range box edits it.</summary>
        public string Range { get; set; }

        public string Scope => InternalData.Scope < 0 ? OfficeSuite.Localization.Resources.OfficeStrings.Workbook : ExcelLib.GetSheetInfo(InternalData.Scope).Name;

        public string Comment => InternalData.Comment;
    }

    /// <summary>
    /// The name manager's model: the workbook's defined names (read from the engine, again after a child dialog added or
    /// changed one), the selected one, whose reference the manager's range box edits, and deleting it.
    /// </summary>
    public class NameManagerDialogViewModel : INotifyPropertyChanged
    {
        private NameUIData selectedName;

        public NameManagerDialogViewModel()
        {
            Refresh();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<NameUIData> Names { get; } = new ObservableCollection<NameUIData>();

        public NameUIData SelectedName
        {
            get => selectedName;
            set { selectedName = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedName))); }
        }

        /// <summary>Reads the names again (after the name dialog added or changed one).</summary>
        public ICommand RefreshCommand => new DelegateCommand(_ => Refresh());

        public ICommand DeleteCommand => new DelegateCommand(_ =>
        {
            ExcelLib.DeleteName(SelectedName.Name, SelectedName.InternalData.Scope);
            Refresh();
        }, _ => SelectedName != null && !SelectedName.InternalData.IsTableName);

        private void Refresh()
        {
            Names.Clear();
            for (int i = 0, count = ExcelLib.GetDefinedNameCount(); i < count; i++)
            {
                var data = new NameData();
                if (ExcelLib.GetDefinedName(i, data))
                {
                    Names.Add(new NameUIData(data));
                }
            }
            SelectedName = Names.FirstOrDefault();
        }

        /// <summary>
        /// A reference changed in the range box goes to the engine before another step (closing, adding, editing);
        /// false when the engine refuses it, and the step waits.
        /// </summary>
        public bool CommitChangesIfNeeded()
        {
            NameData data = SelectedName?.InternalData;
            if (data == null || SelectedName.Range == data.RefersTo)
                return true;
            if (!ExcelLib.ModifyName(data.Name, data.Scope, data.Name, SelectedName.Range, data.Comment ?? string.Empty, data.Scope))
                return false;
            data.RefersTo = SelectedName.Range;
            return true;
        }
    }
}
