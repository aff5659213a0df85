/*
 * Routes keyboard and mouse gestures on ribbon controls to spreadsheet commands and decides where
 * focus goes afterwards. Number-format gestures go through ExecuteFormatCommand, which queues
 * ApplyPredefinedNumberFormat on the dispatcher with the combo as its target and "#do#" or
 * "#dont#" as the parameter. ReturnFocus events record an element that RestoreFocusToSelf later
 * focuses, falling back to the main window.
 */
using DocumentLibrary;
using MiraLor;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Windows = System.Windows;
using Fluent;
using Action = System.Action;
using Spreadsheet.ViewModels;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Spreadsheet.EventSources;
using Spreadsheet.LibAsyncs;
using System.Windows.Threading;

namespace SpreadsheetApp.Views.Ribbon
{
    /// <summary>
    /// Interaction logic for SheetsRibbon.xaml
    /// </summary>
    public partial class SheetsRibbon : Fluent.Ribbon
    {
        /// <summary>
        /// Last element announced through GlobalControlEvents.ReturnFocus; it stays null until the
        /// first such event.
        /// </summary>
        private IInputElement returnFocus;
        public SheetsRibbon()
        {
            InitializeComponent();
            GlobalControlEvents.ReturnFocus += GlobalControlEvents_ReturnFocus;
        }

        private void ToggleButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is ICommandSource commandSencder)
            {
                // The command receives the string "True", not a boolean; the double click is
                // marked handled only when the sender is a command source.
                commandSencder.Command.Execute(true.ToString());
                e.Handled = true;
            }
        }

        private void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    // Enter applies the format only when the box has text or its drop-down is
                    // open, and otherwise does nothing here; Escape always sends "#dont#". Neither
                    // key is marked handled.
                    if (!string.IsNullOrEmpty(NumberFormat_combo.Text) ||
                        NumberFormat_combo.IsDropDownOpen)
                    {
                        ExecuteFormatCommand("#do#");
                    }
                    break;
                case Key.Escape:
                    ExecuteFormatCommand("#dont#");
                    break;
            }
        }

        private void ExecuteFormatCommand(object parameter)
        {
            // Queued rather than run inline, so the command executes after the current input
            // handler has returned.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                ExcelApp.ExcelCommands.ApplyPredefinedNumberFormat.Execute(parameter, NumberFormat_combo);
            }));
        }

        private void FormatComboItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ExecuteFormatCommand("#do#");
        }


        private void comboFont_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    {
                        RestoreFocusToSelf(this);
                    }
                    break;
            }
        }

        private void GlobalControlEvents_ReturnFocus(object sender, EventArgs e)
        {
            returnFocus = sender as IInputElement;
        }

        public void RestoreFocusToSelf(object self)
        {
            if (returnFocus != null)
            {
                returnFocus.Focus();
            }
            else
            {
                Application.Current.MainWindow.Focus();
            }
        }
    }
}
