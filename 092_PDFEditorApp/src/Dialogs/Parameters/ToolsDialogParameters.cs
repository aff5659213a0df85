/*
 * Bundles the feature list, the event aggregator, and the pin and unpin commands for the tools
 * dialog into one IDialogParameters object. None of these values is checked for null.
 */
using QuareFen.Framework.Wpf.DialogService;
using PDFEditorApp.ViewModels;
using Prism.Events;
using System.Collections.Generic;
using System.Windows.Input;

namespace PDFEditorApp.Dialogs.Parameters
{
    public class ToolsDialogParameters : IDialogParameters
    {
        public ToolsDialogParameters(IEnumerable<FeatureItem> featuresList, IEventAggregator messenger, 
            ICommand pinFeatureCommand, ICommand unPinFeatureCommand)
        {
            FeaturesList = featuresList;
            Messenger = messenger;
            PinFeatureCommand = pinFeatureCommand;
            UnPinFeatureCommand = unPinFeatureCommand;
        }

        public IEnumerable<FeatureItem> FeaturesList { get; }
        public IEventAggregator Messenger { get; }
        /// <summary>
        /// Both commands come from the caller, so pinning or unpinning from the dialog runs the
        /// caller's logic.
        /// </summary>
        public ICommand PinFeatureCommand { get; }
        public ICommand UnPinFeatureCommand { get; }
    }
}
