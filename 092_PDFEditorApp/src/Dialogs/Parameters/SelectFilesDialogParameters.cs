/*
 * Hands an OptionVisitorViewModel and the event aggregator to the select-files dialog as one
 * IDialogParameters object, with each value stored exactly as passed.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using Prism.Events;

namespace PDFEditorApp.Dialogs.Parameters
{
    public class SelectFilesDialogParameters : IDialogParameters
    {
        public SelectFilesDialogParameters(OptionVisitorViewModel optionVisitorViewModel, IEventAggregator messenger)
        {
            OptionVisitorViewModel = optionVisitorViewModel;
            Messenger = messenger;
        }

        public OptionVisitorViewModel OptionVisitorViewModel { get; }
        public IEventAggregator Messenger { get; }
    }
}
