using System.Collections.Generic;
using System.Windows.Input;
using QuareFen.Wpf.Dialogs;

namespace PDFCommon.Dialogs
{
    /// <summary>
    /// A message box without a Cancel button: its one button, labelled ButtonText, closes it and runs
    /// ButtonCommand.
    /// </summary>
    public class NoCancelMessageBoxDialog : MessageBoxDialog
    {
        public string ButtonText { get; set; }

        public ICommand ButtonCommand { get; set; }

        protected override IEnumerable<KeyValuePair<string, object>> GetButtons()
        {
            yield return new KeyValuePair<string, object>(ButtonText, MessageBoxResult.OK);
        }

        protected override void OnButtonClicked(object messageBoxResult)
        {
            base.OnButtonClicked(messageBoxResult);
            ButtonCommand?.Execute(null);
        }
    }
}
