/*
 * Options panel for a dropdown. It adds the custom text setting to the list editing of
 * WidgetOptionsChoiceBase, and Init loads that setting after the base values, without saving.
 */
using PDF.Controls.Annotations;

namespace PDFEditorApp.ViewModels
{
    public class WidgetOptionsDropdownViewModel : WidgetOptionsChoiceBase
    {
        private bool isCustomTextAllowed;

        public WidgetOptionsDropdownViewModel(WidgetEditView widgetEditView)
            : base(widgetEditView)
        {
        }

        public override void Init()
        {
            base.Init();
            isCustomTextAllowed = this.widgetEditView.IsEditComboTextAllowed;
        }

        public bool IsCustomTextAllowed
        {
            get { return isCustomTextAllowed; }
            set
            {
                if (SetProperty(ref isCustomTextAllowed, value))
                {
                    // Turning custom text off first writes the current list selection to the
                    // widget, then clears the flag and saves.
                    if (!value)
                    {
                        this.widgetEditView.SelectedOption = SelectedIndex;
                    }

                    this.widgetEditView.IsEditComboTextAllowed = value;
                    SaveChanges();
                }
            }
        }
    }
}
