using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using ExcelApp;
using ExcelLibInterop;
using Spreadsheet.Dialogs;
using Spreadsheet.Services;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// A conditional format rule as its dialogs edit it (the highlight, top/bottom and formula rule dialogs, and the rule
    /// editor of the rules manager): its comparison and the values or formula it compares with, or its rank, and the
    /// format it shows, picked among the presets or set in the conditional Format Cells dialog. CFData is the rule the engine takes.
    /// </summary>
    public class EditConditionalRuleDialogViewModel : INotifyPropertyChanged
    {
        /// <summary>The preset formats: a fill with a text colour, a fill alone, a text colour alone.</summary>
        private static readonly (Color? fill, Color? text)[] PresetColors =
        {
            (Color.FromRgb(0xFF, 0xC7, 0xCE), Color.FromRgb(0x9C, 0x00, 0x06)),
            (Color.FromRgb(0xFF, 0xEB, 0x9C), Color.FromRgb(0x9C, 0x57, 0x00)),
            (Color.FromRgb(0xC6, 0xEF, 0xCE), Color.FromRgb(0x00, 0x61, 0x00)),
            (Color.FromRgb(0xFF, 0xC7, 0xCE), null),
            (null, Color.FromRgb(0x9C, 0x00, 0x06))
        };

        private List<ConditionalFormatPresetItem> presets;
        private ConditionalFormatPresetItem selectedPreset;

        public EditConditionalRuleDialogViewModel(ConditionalFormatData data, bool isNew)
        {
            CFData = data;
            CFData.Format ??= Preset(0);
            IsNew = isNew;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The rule being edited, as the engine takes it.</summary>
        public ConditionalFormatData CFData { get; }

        public bool IsNew { get; }

        /// <summary>A rule for the cells' value under the highlight rules (The rules dialog shows its operator and values).</summary>
        public static EditConditionalRuleDialogViewModel ForHighlightRule(string kind) =>
            new EditConditionalRuleDialogViewModel(new ConditionalFormatData
            {
                RuleType = kind == "DuplicateValues" ? ECFRuleType.Rule_Duplicate_Values : kind == "TextContains" ? ECFRuleType.Rule_Contains_Text : ECFRuleType.Rule_Cell_Is,
                OperatorType = kind switch
                {
                    "LessThan" => ECFOperator.LessThan,
                    "Betweeen" => ECFOperator.Between,
                    "EqualTo" => ECFOperator.Equal,
                    _ => ECFOperator.GreaterThan
                }
            }, true);

        /// <summary>A rule on the top or bottom values (10 items, or 10 percent) or on the values above or below the average.</summary>
        public static EditConditionalRuleDialogViewModel ForTopBottomRule(string kind) =>
            new EditConditionalRuleDialogViewModel(new ConditionalFormatData
            {
                RuleType = kind == "AboveAverage" ? ECFRuleType.Rule_AboveAverage : kind == "BelowAverage" ? ECFRuleType.Rule_BelowAverage : ECFRuleType.Rule_Top10,
                Rank = 10,
                Percent = kind?.EndsWith("Percent") == true,
                Bottom = kind?.StartsWith("Bottom") == true
            }, true);

        public bool IsCellRule => CFData.RuleType == ECFRuleType.Rule_Cell_Is || CFData.RuleType == ECFRuleType.Rule_Contains_Text;

        public bool IsExpressionRule => CFData.RuleType == ECFRuleType.Rule_Expression;

        /// <summary>Any rule but a formula rule: the value rules' part of the rule editor shows.</summary>
        public bool IsValueRule => !IsExpressionRule;

        public bool IsRankRule => CFData.RuleType == ECFRuleType.Rule_Top10;

        /// <summary>The comparisons a cell-value rule offers.</summary>
        public IEnumerable<ECFOperator> Operators => Enum.GetValues(typeof(ECFOperator)).Cast<ECFOperator>().Where(o => o != ECFOperator.Any);

        public ECFOperator Operator
        {
            get => CFData.OperatorType;
            set { CFData.OperatorType = value; Changed(nameof(Operator)); Changed(nameof(HasSecondArg)); Changed(nameof(CanApplyChanges)); }
        }

        /// <summary>A range comparison takes a second value.</summary>
        public bool HasSecondArg => IsCellRule && (Operator == ECFOperator.Between || Operator == ECFOperator.NotBetween);

        /// <summary>The value (or formula) compared with; the formula of a formula rule.</summary>
        public string Arg1
        {
            get => CFData.Formula1;
            set { CFData.Formula1 = value; Changed(nameof(Arg1)); Changed(nameof(CanApplyChanges)); }
        }

        public string Arg2
        {
            get => CFData.Formula2;
            set { CFData.Formula2 = value; Changed(nameof(Arg2)); Changed(nameof(CanApplyChanges)); }
        }

        public int Rank
        {
            get => CFData.Rank;
            set { CFData.Rank = value; Changed(nameof(Rank)); Changed(nameof(CanApplyChanges)); }
        }

        /// <summary>
        /// The rule is complete: a comparison has its value (both, for a range), a formula rule its formula, a top or
        /// bottom rule a rank above zero; the other rules need nothing more.
        /// </summary>
        public bool CanApplyChanges
        {
            get
            {
                if (IsCellRule)
                    return !string.IsNullOrWhiteSpace(Arg1) && (!HasSecondArg || !string.IsNullOrWhiteSpace(Arg2));
                if (IsExpressionRule)
                    return !string.IsNullOrWhiteSpace(Arg1);
                if (IsRankRule)
                    return Rank > 0;
                return true;
            }
        }

        /// <summary>The preset formats, shown by the engine's previews of them.</summary>
        public List<ConditionalFormatPresetItem> Presets => presets ??= Enumerable.Range(0, PresetColors.Length).Select(i => new ConditionalFormatPresetItem(Preset(i))).ToList();

        public ConditionalFormatPresetItem SelectedPreset
        {
            get => selectedPreset;
            set
            {
                selectedPreset = value;
                if (value != null)
                    CFData.Format = value.Format.Clone();
                Changed(nameof(SelectedPreset));
            }
        }

        /// <summary>The rule's dialog opens the conditional Format Cells dialog (its Format button) on the rule's own format.</summary>
        public void SetupCommandBindings(CommandBindingCollection bindings)
        {
            bindings.Add(new CommandBinding(ExcelCommands.ConditionalFormatCellsDialog, (sender, e) =>
            {
                ConditionalFormatData before = CFData.Clone();
                if (DialogService.ShowChildDialog(new ConditionalFormatCellsdialog(CFData.Format), sender as System.Windows.Window) != true)
                {
                    CFData.Format = before.Format;
                }
                Changed(string.Empty);
            }));
        }

        private static Format Preset(int index)
        {
            (Color? fill, Color? text) = PresetColors[index];
            return new Format
            {
                Pattern = fill == null ? null : new Pattern { Type = EPatternType.xlPatternSolid, ForeColor = fill },
                Font = text == null ? null : new Font { Color = text }
            };
        }

        private void Changed(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
