/*
 * Replaces the base progress dialog's handling of the Close command, so closing the window runs
 * the scan view model's cancel command instead of closing directly.
 */
using MiraLor.Controls.Dialogs;
using MiraLor.Localization;
using MiraLor.ViewModels;
using OfficeSuite.Localization;
using PDFCommon.Utils;
using PDFCommon.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace PDFEditorApp.WIAScanners.Dialogs
{
    public partial class ScanningProgressDialog : IndeterminateProgressDialog
    {
        public ScanningProgressDialog()
        {
            // Only the first Close binding found is removed; the break also stops the enumeration
            // right after the collection changes.
            foreach (var item in CommandBindings)
            {
                if (((CommandBinding)item).Command.Equals(ApplicationCommands.Close))
                {
                    CommandBindings.Remove((CommandBinding)item);
                    break;
                }
            }

            // The new binding is added after removal, so Close now reaches only
            // CloseWindowCommand.
            var binding = new CommandBinding(ApplicationCommands.Close, CloseWindowCommand);
            CommandBindings.Add(binding);
        }

        private void CloseWindowCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // With any other DataContext type, Close does nothing and the window stays open.
            if (DataContext is ScanningProgressViewModel model)
            {
                model.CancelCommand.Execute(null);
            }
        }
    }
}
