/*
 * Drives the table format sidebar: a range box whose address can be picked on the sheet, a table
 * name box, and style lists kept scrolled to their selection. Picking is a mode toggled by a
 * command. Entering it asks the library to enter reference selection and subscribes to global
 * events. Each exit path (a pick, focus loss, a sheet change, a second command, or a finished
 * event raised elsewhere) detaches those handlers again and clears _inBrowseMode. The name box
 * records each keystroke in CurrentlyModifiedName and commits it to Name only when focus leaves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ExcelLibInterop;
using Spreadsheet.Controls;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;

namespace Spreadsheet.SideBars
{
    /// <summary>
    /// Interaction logic for FormatTableSidebarControl.xaml
    /// </summary>
    public partial class FormatTableSidebarControl
    {
        /// <summary>
        /// True while reference picking is active; it keeps handlers from being attached twice and
        /// makes quitting a no-op when not picking.
        /// </summary>
        bool _inBrowseMode;

        public FormatTableSidebarControl()
        {
            InitializeComponent();
        }

        void QuitSelectRefMode()
        {
            if (_inBrowseMode)
            {
                _inBrowseMode = false; //before quitselectref mode to avoid loop

                ExcelLib.QuitSelectRefMode();

                GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;

                // This still reaches OnBrowseForArgFinished, which is detached only afterwards;
                // since the flag is already false, it only clears the flag again.
                GlobalControlEvents.OnBrowseForArgFinished(this, EventArgs.Empty);

                GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
                GlobalControlEvents.ReferenceChanged -= OnReferenceChanged;
                GlobalControlEvents.ReferenceReplaced -= OnReferenceReplaced;
                GlobalControlEvents.ReferencePicked -= OnReferencePicked;
            }
        }

        void OnReferencePicked(object sender, ReferencePickedArgs args)
        {
            QuitSelectRefMode();
        }

        void OnReferenceReplaced(object sender, ReferenceReplacedArgs args)
        {
            // Only a selection sharing the current range's top row replaces the text. For example,
            // with $A$1:$C$5 in the box, a selection of B1:D9 starts on row 1 and is taken, while
            // B2:D9 is ignored.
            var selref = new ExcelRange(args.sel);
            var currentRef = new ExcelRange(Range.Text);

            if (selref.TopLeft.Row == currentRef.TopLeft.Row)
            {
                Range.Text = selref.AbsoluteAddress;
                Range.txtBox.SelectionStart = 0;  // needed cand goinf from tabl to edit that does browsef for
                Range.txtBox.SelectionLength = 0;

                ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();

                // Pushes the new text to the bound source at once instead of waiting for the
                // binding's usual trigger.
                Range.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateSource();
            }

            // Runs whether or not the row matched, so picking continues from whatever range the
            // box now holds.
            ExcelLib.EnterSelectRefMode("=" + Range.Text, "", 1, true, true, true, true);
        }

        void OnReferenceChanged(object sender, ReferenceReplacedArgs args)
        {
            // Any exception while building the ranges or updating the box is swallowed, leaving
            // the text as it was.
            try
            {
                var selref = new ExcelRange(args.sel);
                var currentRef = new ExcelRange(Range.Text);

                if (selref.TopLeft.Row == currentRef.TopLeft.Row)
                {
                    Range.Text = selref.AbsoluteAddress;
                    Range.txtBox.SelectionStart = 1;
                    Range.txtBox.SelectionLength = 0;
                    ViewModelsFactory.RefSelectionViewModel.UpdateReferneces();
                }
            }
            catch
            {
            }
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!_inBrowseMode)
            {
                _inBrowseMode = true;

                // The box text gets a leading '=' so the library receives it as a formula
                // reference.
                ExcelLib.EnterSelectRefMode("=" + Range.Text, "", 1, true, true, true, true);
                GlobalControlEvents.ActiveSheetChanged += GlobalControlEvents_ActiveSheetChanged;
                // Announces to other listeners that picking has started.
                GlobalControlEvents.OnBrowseForArgStarted(null, EventArgs.Empty);

                GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
                GlobalControlEvents.ReferenceChanged += OnReferenceChanged;
                GlobalControlEvents.ReferenceReplaced += OnReferenceReplaced;
                GlobalControlEvents.ReferencePicked += OnReferencePicked;
            }
            else
            {
                QuitSelectRefMode();
            }
        }

        void GlobalControlEvents_ActiveSheetChanged(object sender, EventArgs e)
        {
            QuitSelectRefMode();
        }

        /// <summary>
        /// Picking may end elsewhere, for example on a sheet change; this clears the flag and
        /// detaches the global handlers attached on entry.
        /// </summary>
        void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            // Handlers are detached only if picking is still active; the flag is cleared either
            // way.
            if (_inBrowseMode)
            {
                GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;
                GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
                GlobalControlEvents.ReferenceChanged -= OnReferenceChanged;
                GlobalControlEvents.ReferenceReplaced -= OnReferenceReplaced;
                GlobalControlEvents.ReferencePicked -= OnReferencePicked;
            }
            _inBrowseMode = false; //used fo quit sellect on change of sheet
        }

        private void Range_LostFocus(object sender, RoutedEventArgs e)
        {
            QuitSelectRefMode();
        }


        private void Range_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the range text to its binding immediately and is marked handled so it
            // goes no further.
            if (e.Key == Key.Enter)
            {
                (sender as EditWithBrowseCells)?.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateSource();
                e.Handled = true;
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                (sender as TextBox)?.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                e.Handled = true;
                // After committing the name, focus is handed back to the main view through a
                // global event.
                GlobalControlEvents.OnMainViewShouldTakeFocus(sender, e);
            }
        }

        private void ScrollStyles(ListBox lb)
        {
            if (lb != null)
            {
                // ContainerFromItem returns null when no container exists for the selected item,
                // for example with nothing selected or the item virtualized away; in that case
                // nothing scrolls.
                var container = (ListBoxItem)lb.ItemContainerGenerator.ContainerFromItem(lb.SelectedItem);

                if (container != null)
                {
                    container.BringIntoView();
                    lb.UpdateLayout();
                }
            }
        }

        private void ListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ScrollStyles(sender as ListBox);
        }

        private void ListBox_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ListBox).GetBindingExpression(ListBox.SelectedItemProperty).UpdateTarget();
            ScrollStyles(sender as ListBox);
        }

        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            ViewModelsFactory.FormatTableSideBarViewModel.CurrentlyModifiedName = tb.Text;
        }

        private void TextBox_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Name is assigned only when the typed text differs, so leaving the box unchanged does
            // not set it.
            if (ViewModelsFactory.FormatTableSideBarViewModel.Name != ViewModelsFactory.FormatTableSideBarViewModel.CurrentlyModifiedName)
                ViewModelsFactory.FormatTableSideBarViewModel.Name = ViewModelsFactory.FormatTableSideBarViewModel.CurrentlyModifiedName;
        }
    }
}
