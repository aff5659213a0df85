using System.Windows.Input;
using DocumentLibrary;
using MiraLor;
using MiraLor.Controls;
using TextAlignment = DocumentLibrary.TextAlignment;

namespace WordApp.DocProperties
{
    /// <summary>
    /// The paragraph properties of a presentation's selection that its editor sets: the text direction
    /// (ApplyRightToLeftCommand, whose parameter is true for right to left), while the document may change,
    /// and the properties and ranges that the paragraph dialog shows, read from the editor (none while no
    /// document is loaded).
    /// </summary>
    public class ParagraphPropertiesViewModel : IParagraphSettingsViewModel
    {
        private readonly WordBasePresenterViewModel presenter;

        public ParagraphPropertiesViewModel(WordBasePresenterViewModel presenter)
        {
            this.presenter = presenter;
            ApplyRightToLeftCommand = new DelegateCommand(
                rightToLeft => presenter.Change(editor => editor.setParagraphRightToLeft((bool)rightToLeft)),
                rightToLeft => rightToLeft is bool && presenter.Editor != null && presenter.DocumentViewModel.CanExecuteCommandWithFlags(CommandTypeFlags.ChangeCommand));
        }

        public ICommand ApplyRightToLeftCommand { get; }

        private TextSelectionProperties Selection => presenter.Editor?.getTextSelectionProperties();

        private (float Min, float Max) IndentationRange
        {
            get
            {
                float min = 0f, max = 0f;
                presenter.Editor?.getIndentationRangeInPoints(ref min, ref max);
                return (min, max);
            }
        }

        private (float Min, float Max) SpacingRangeInPoints
        {
            get
            {
                float min = 0f, max = 0f;
                presenter.Editor?.getSpacingRangeInPoints(ref min, ref max);
                return (min, max);
            }
        }

        private (float Min, float Max) SpacingRangeInLines
        {
            get
            {
                float min = 0f, max = 0f;
                presenter.Editor?.getSpacingRangeInLines(ref min, ref max);
                return (min, max);
            }
        }

        public bool IsSameAlignment => AlignmentType != TextAlignment.INVALID;
        public TextAlignment AlignmentType => Selection?.getAlignmentType() ?? TextAlignment.INVALID;
        public bool IsSameIndentation => Selection?.isSameIndentation() == true;
        public float Indentation => Selection?.getIndentation() ?? 0;
        public bool IsSameSpecialIndentation => Selection?.isSameSpecialParagraphIndentation() == true;
        public SpecialIndentationTypes SpecialIndent => Selection?.getSpecialParagraphIndentationType() ?? SpecialIndentationTypes.NONE;
        public float SpecialIndentation => Selection?.getSpecialParagraphIndentationValue() ?? 0;
        public float MinIndent => IndentationRange.Min;
        public float MaxIndent => IndentationRange.Max;
        public float MinSpacingPoints => SpacingRangeInPoints.Min;
        public float MaxSpacingPoints => SpacingRangeInPoints.Max;
        public float MinSpacingLines => SpacingRangeInLines.Min;
        public float MaxSpacingLines => SpacingRangeInLines.Max;
        public bool IsSameLineSpacing => Selection?.isSameLineSpacing() == true;
        public SpacingUnits LineSpacingType => Selection?.getLineSpacingType() ?? SpacingUnits.UNITS_PERCENTS;
        public float LineSpacing => Selection?.getLineSpacing() ?? 0;
        public bool IsSameLineSpacingBefore => Selection?.isSameSpacingBefore() == true;
        public float LineSpacingBefore => Selection?.getSpacingBefore() ?? 0;
        public bool IsSameLineSpacingAfter => Selection?.isSameSpacingAfter() == true;
        public float LineSpacingAfter => Selection?.getSpacingAfter() ?? 0;
    }
}
