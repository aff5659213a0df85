/*
 * Options panel for a list box. It adds multi-select to WidgetOptionsChoiceBase, and Init loads
 * that flag after the base values, without saving.
 */
using PDF.Controls.Annotations;

namespace PDFEditorApp.ViewModels
{
    public class WidgetOptionsListboxViewModel : WidgetOptionsChoiceBase
    {
        private bool isMultiSelect;

        public WidgetOptionsListboxViewModel(WidgetEditView widgetEditView)
            : base(widgetEditView)
        {
        }

        public override void Init()
        {
            base.Init();
            isMultiSelect = this.widgetEditView.IsMultiSelect;
        }

        public bool IsMultiSelect
        {
            get { return isMultiSelect; }
            set
            {
                if (SetProperty(ref isMultiSelect, value))
                {
                    // Turning multi-select off first writes the single current selection to the
                    // widget, then clears the flag and saves.
                    if (!value)
                    {
                        this.widgetEditView.SelectedOption = SelectedIndex;
                    }

                    this.widgetEditView.IsMultiSelect = value;
                    SaveChanges();
                }
            }
        }
    }
}
