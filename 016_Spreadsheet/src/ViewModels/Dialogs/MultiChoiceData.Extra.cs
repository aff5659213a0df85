/*
 * Two small MultiChoiceData subclasses: a placeholder whose CanSelectOnly is always false, and a
 * blank-values choice built with the localized blank label and a fixed automation id.
 */
namespace Spreadsheet.ViewModels.Dialogs
{
    public class MultiChoicerPlaceHolder : MultiChoiceData
    {
        internal MultiChoicerPlaceHolder()
        {
        }

        public override bool CanSelectOnly
        {
            get
            {
                return false;
            }
        }
    }

    internal class BlankChoicesData : MultiChoiceData
    {
        internal BlankChoicesData(SingleFilterViewModel vm, bool? isChecked)
            : base(vm, isChecked, OfficeSuite.Localization.Resources.OfficeStrings.BlankValues)
        {
        }

        public override string AutomationId
        {
            get
            {
                // Constant id so UI automation can find the blanks check box.
                return "BlanksCheckBox";
            }
        }
    }
}
