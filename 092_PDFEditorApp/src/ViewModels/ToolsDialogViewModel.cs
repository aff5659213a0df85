/*
 * Backs a dialog that shows a features list with pin and unpin commands, all taken from
 * ToolsDialogParameters. It closes when a ToolsDialogClosedEvent is published on the aggregator
 * passed in those parameters.
 */
using System.Collections.Generic;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.PubSubEvents;
using Prism.Events;

namespace PDFEditorApp.ViewModels
{
    public class ToolsDialogViewModel : DialogAware
    {
        private IEventAggregator messenger;

        public IEnumerable<FeatureItem> FeaturesList { get; private set; }

        public ICommand PinFeatureCommand { get; private set; }

        public ICommand UnPinFeatureCommand { get; private set; }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is ToolsDialogParameters toolsParameteres)
            {
                messenger = toolsParameteres.Messenger;
                FeaturesList = toolsParameteres.FeaturesList;
                PinFeatureCommand = toolsParameteres.PinFeatureCommand;
                UnPinFeatureCommand = toolsParameteres.UnPinFeatureCommand;

                // The close is tied to the event only here, and only for ToolsDialogParameters;
                // other parameter types set nothing up.
                messenger.GetEvent<ToolsDialogClosedEvent>().Subscribe(Close);
            }
        }

        private void Close()
        {
            // Unsubscribes before closing, so a later publish of the event does not close the
            // dialog again.
            messenger.GetEvent<ToolsDialogClosedEvent>().Unsubscribe(Close);

            RaiseRequestClose(null);
        }

    }
}
