using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ExcelLibInterop;
using MiraLor;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// A conditional format rule as the rules manager lists it: the engine's rule (by its id; uint.MaxValue for a rule
    /// added in the manager and not yet in the workbook) and the range it applies to, which the manager edits.
    /// </summary>
    public class CondtionalFormatRule : INotifyPropertyChanged
    {
        private ConditionalFormatData data;

        public CondtionalFormatRule(uint ruleId, ConditionalFormatData data = null)
        {
            RuleId = ruleId;
            this.data = data;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public uint RuleId { get; }

        public ConditionalFormatData Data
        {
            get => data;
            set { data = value; Changed = true; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Data))); }
        }

        public string Range
        {
            get => data?.Range;
            set { data.Range = value; Changed = true; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Range))); }
        }

        /// <summary>The rule's kind and comparison, as the list shows them.</summary>
        public string Description => data?.RuleType + (data?.RuleType == ECFRuleType.Rule_Cell_Is ? " " + data.OperatorType : string.Empty);

        /// <summary>The rule was changed (or added) in the manager.</summary>
        public bool Changed { get; private set; }
    }

    /// <summary>
    /// The rules manager's model: the rules of the selection, or of the active sheet, as the engine lists them; the
    /// rules changed or added in the manager and those deleted there go to the engine on OK (Apply).
    /// </summary>
    public class ConditionalRulesManagerDialogViewModel : INotifyPropertyChanged
    {
        private readonly List<uint> deleted = new List<uint>();
        private bool selectionOnly = true;
        private CondtionalFormatRule selectedRule;

        public ConditionalRulesManagerDialogViewModel()
        {
            Load();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<CondtionalFormatRule> Rules { get; } = new ObservableCollection<CondtionalFormatRule>();

        public CondtionalFormatRule SelectedRule
        {
            get => selectedRule;
            set { selectedRule = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedRule))); }
        }

        /// <summary>The rules listed are the selection's (true) or the active sheet's.</summary>
        public bool SelectionOnly
        {
            get => selectionOnly;
            set { selectionOnly = value; Load(); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectionOnly))); }
        }

        public ICommand DeleteRuleCommand => new DelegateCommand(_ =>
        {
            if (SelectedRule.RuleId != uint.MaxValue)
                deleted.Add(SelectedRule.RuleId);
            Rules.Remove(SelectedRule);
        }, _ => SelectedRule != null).ObservesProperty(() => SelectedRule);

        private void Load()
        {
            Rules.Clear();
            for (int i = 0, count = ExcelLib.GetConditionalFormatCount(selectionOnly); i < count; i++)
            {
                var data = new ConditionalFormatData();
                if (ExcelLib.GetConditionalFormat(i, data))
                {
                    Rules.Add(new CondtionalFormatRule(data.RuleId, data));
                }
            }
        }

        /// <summary>The rule made by the manager's New button, once its editor confirmed it, joins the list.</summary>
        internal void Add(CondtionalFormatRule rule)
        {
            Rules.Add(rule);
        }

        /// <summary>Deleted rules go, and changed or new ones are set, in the workbook.</summary>
        internal void Apply()
        {
            deleted.ForEach(ExcelLib.DeleteConditionalFormat);
            foreach (CondtionalFormatRule rule in Rules.Where(r => r.Changed))
            {
                if (rule.RuleId == uint.MaxValue)
                    ExcelLib.AddConditionalFormat(rule.Data);
                else
                    ExcelLib.SetConditionalFormat(rule.Data);
            }
        }

        /// <summary>The manager is closing: nothing of it stays attached.</summary>
        internal void Shutdown()
        {
            deleted.Clear();
        }
    }
}
