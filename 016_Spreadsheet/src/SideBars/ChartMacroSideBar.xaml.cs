/*
 * Loads a chart command script from a user-chosen file into a ChartJsonExecutor and lists each
 * command as an ActionLine row. The rows can then be run in full, stepped through one at a time,
 * run from the selected row, reset, or copied to the clipboard. Next and Continue both start at
 * the selected row by moving the executor's position there with GoTo. After each step, the
 * selection follows the executor's position (Ip), so repeated Next clicks walk down the list.
 */
using Spreadsheet.ViewModels.Chart;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.SideBars
{
    public partial class ChartMacroSideBar : UserControl
    {
        /// <summary>
        /// Stays null until a file is picked, and Start, Next and Continue do nothing while it is
        /// null.
        /// </summary>
        private ChartJsonExecutor _executor;
        public ChartMacroSideBar()
        {
            InitializeComponent();
        }
        private void Load_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            if (dlg.ShowDialog() == true)
            {
                // The executor is replaced as soon as a file is chosen, but the list is only
                // refilled when Load succeeds.
                _executor = new ChartJsonExecutor(dlg.FileName);
                if (_executor.Load())
                {
                    RecordedActions.Items.Clear();
                    foreach (var line in _executor.GetCommands())
                    {
                        RecordedActions.Items.Add(new ActionLine() { Code = line } );
                    }
                }
            }
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            if (_executor != null)
            {
                // Rewinds to the first command and clears the Executed marks before a full run.
                Stop_Click(sender, e);
                _executor.Exec();
            }
        }
        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            // Failed flags are not reset here, only Executed.
            _executor?.GoTo(0);
            foreach (var action in RecordedActions.Items)
            {
                var i = action as ActionLine;
                i.Executed = false;
            }            
        }
        private void Next_Click(object sender, RoutedEventArgs e)
        {
            if (_executor == null)
                return;
            // A SelectedIndex of -1, meaning no selection, is clamped to 0, so stepping starts at
            // the first command.
            _executor?.GoTo(Math.Max(0, RecordedActions.SelectedIndex));
            // Ip is read before ExecNext so that the result is recorded on the row that actually
            // ran.
            var idx = _executor.Ip();
            (RecordedActions.Items[idx] as ActionLine).Failed = !_executor.ExecNext();
            (RecordedActions.Items[idx] as ActionLine).Executed = true;
            // Clamps to the last row when Ip passes the end; for example, Ip 5 with 5 rows selects
            // row 4.
            RecordedActions.SelectedItem = RecordedActions.Items[Math.Min(_executor.Ip(), RecordedActions.Items.Count - 1)];
        }
        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            if (_executor == null)
                return;
            _executor?.GoTo(Math.Max(0, RecordedActions.SelectedIndex));
            // Runs from the selected row through the end of the list, and leaves the rows'
            // Executed and Failed flags unchanged.
            _executor.ExecTo(RecordedActions.Items.Count);
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
             var chain = string.Empty;
            foreach (var action in RecordedActions.Items)
            {
                // DataCheckPoint lines are left out of the copied text, and every other line ends
                // with CRLF.
                if ((action as ActionLine).Code.StartsWith("DataCheckPoint") == true)
                    continue;
                chain += (action as ActionLine).Code;
                chain += "\r\n";
            }
            Clipboard.SetText(chain);
        }
    }    
}
