/*
 * Keeps one modeless symbol dialog and one shared view model across calls and re-raises their
 * insertion events to its own subscribers. RunInsertSymbol creates the view model lazily and
 * updates its font on every call. It then either activates the open dialog or builds a new one
 * wired to the view model. Closing the dialog clears its reference so the next call builds a fresh
 * one. The view model, including its current selection, survives between dialogs.
 */
using MiraLor.Controls.SideBars;
using System;

namespace MiraLor
{
    public class InsertSymbolManager
    {
        private InsertSymbolViewModel _insertSymbolViewModel;
        private InsertSymbolDialog _dlgInsertSymbol;

        public event InsertCharacterHandler InsertCharacter;
        public event EventHandler<InsertSpecialCharacterEventArgs> InsertSpecialCharacter;

        public InsertSymbolViewModel InsertSymbolModelView
        {
            get => _insertSymbolViewModel;
            set
            {
                // Detaching from the old model before attaching to the new one means replacing the
                // model never leaves stale or doubled subscriptions.
                if (_insertSymbolViewModel != null)
                {
                    _insertSymbolViewModel.InsertSpecialCharacterRequested -= InsertSymbolViewModel_InsertSpecialCharacterRequested;
                }

                _insertSymbolViewModel = value;

                if (_insertSymbolViewModel != null)
                {
                    _insertSymbolViewModel.InsertSpecialCharacterRequested += InsertSymbolViewModel_InsertSpecialCharacterRequested;
                }
            }
        }

        public void RunInsertSymbol(FontListItemViewModel fontListItem, bool showSpecialCharacters = false)
        {
            if (_insertSymbolViewModel == null)
                InsertSymbolModelView = new InsertSymbolViewModel();
            _insertSymbolViewModel.SelectedFont = fontListItem;

            // When the dialog is already open, showSpecialCharacters is ignored and the existing
            // tab layout stays.
            if (_dlgInsertSymbol != null)
            {
                _dlgInsertSymbol.Activate();
                return;
            }

            _dlgInsertSymbol = new InsertSymbolDialog(showSpecialCharacters);
            _dlgInsertSymbol.SymbolControl.InsertCharacter += DlgInsertSymbol_InsertCharacter;
            // This replaces the self-assignment the dialog's constructor made, so its view-model
            // checks start to pass.
            _dlgInsertSymbol.DataContext = _insertSymbolViewModel;
            _dlgInsertSymbol.Closed += DlgInsertSymbol_Closed;
            _dlgInsertSymbol.Show();
        }

        private void DlgInsertSymbol_Closed(object sender, EventArgs e)
        {
            _dlgInsertSymbol = null;
        }

        private void DlgInsertSymbol_InsertCharacter(object sender, int symbol, FontListItemViewModel fontListItem)
        {
            // Re-raised with the manager as sender, so subscribers never need a reference to the
            // dialog.
            InsertCharacter?.Invoke(this, symbol, fontListItem);
        }

        private void InsertSymbolViewModel_InsertSpecialCharacterRequested(object sender, InsertSpecialCharacterEventArgs e)
        {
            InsertSpecialCharacter?.Invoke(this, e);
        }
    }
}
