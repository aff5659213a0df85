/*
 * Options panel for a radio button: the checkable button settings plus IsSelectSameButton, which
 * is stored on the widget as IsRadiosInUnison.
 */
using PDF.Controls.Annotations;

namespace PDFEditorApp.ViewModels
{
    public class WidgetOptionsRadioButtonViewModel : WidgetOptionsCheckableButtonsBase
    {
        private bool isSelectSameButton;

        public WidgetOptionsRadioButtonViewModel(WidgetEditView widgetEditView)
            : base(widgetEditView)
        {
        }

        public bool IsSelectSameButton
        {
            get { return isSelectSameButton; }
            set
            {
                if (SetProperty(ref isSelectSameButton, value))
                {
                    widgetEditView.IsRadiosInUnison = value;
                    SaveChanges();
                }
            }
        }

        public override void Init()
        {
            // The base values load first; like them, the flag is read without saving.
            base.Init();
            isSelectSameButton = widgetEditView.IsRadiosInUnison;
        }
    }
}
