/*
 * Shows signatures in a data grid and handles renaming them in place. An edit can start from the
 * grid itself or from the view model's BeginEdit event. That event runs BeginEditCommand, which
 * scrolls the selected row into view, focuses its cell and begins editing. BeginningEdit either
 * fills EditString with the current name or cancels the edit. CellEditEnding, on commit, checks
 * EditString for blank and duplicate names, then writes it to Name or shows an error dialog. A
 * newly added item is selected automatically, so a rename requested right after adding it targets
 * the new row.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Wpf.ViewModels.SignatureManager;
using Prism.Commands;
using MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton;
using MessageBoxImage = QuareFen.Wpf.Dialogs.MessageBoxImage;

namespace OfficeSuite.Mail.Wpf.Views;

public partial class SelectSignaturesView : UserControl
{
    /// <summary>
    /// Holds the row being renamed. It is set in BeginningEdit and set again from the event's own
    /// row in CellEditEnding.
    /// </summary>
    private SignatureViewModel itemEditing;

    public SelectSignaturesView()
    {
        InitializeComponent();

        ((INotifyCollectionChanged)signaturesDataGrid.Items).CollectionChanged += SignaturesGridOnCollectionChanged;
        BeginEditCommand = new DelegateCommand(() => StartEdit()) { IsActive = true };
        signaturesDataGrid.BeginningEdit += SignaturesDataGrid_BeginningEdit;
        signaturesDataGrid.CellEditEnding += SignaturesDataGrid_CellEditEnding;
        // The view model's BeginEdit (a new signature, Rename) starts renaming the selected row.
        DataContextChanged += (sender, e) =>
        {
            // Unsubscribing from the old view model stops a replaced view model from still
            // starting edits in this view.
            if (e.OldValue is SelectSignatureViewModel oldViewModel)
            {
                oldViewModel.BeginEdit -= ViewModel_BeginEdit;
            }

            if (e.NewValue is SelectSignatureViewModel newViewModel)
            {
                newViewModel.BeginEdit += ViewModel_BeginEdit;
            }
        };
    }

    private void ViewModel_BeginEdit(object sender, EventArgs e)
    {
        BeginEditCommand.Execute(null);
    }

    private void SignaturesDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
        itemEditing = (SignatureViewModel)e.Row.Item;
        // A cancel, such as Escape, skips validation, so Name keeps its value.
        if (e.EditAction == DataGridEditAction.Commit)
        {
            ValidationErrorType validationResult = Validate(itemEditing, EditString);
            if (validationResult == ValidationErrorType.None)
            {
                // Example: renaming "Work" to "Home" while another row is already named "Home"
                // returns DuplicateName, so a dialog appears and Name stays "Work".
                itemEditing.Name = EditString;
            }
            else
            {
                // e.Cancel is not set, so the grid still leaves edit mode, and the rejected text
                // is dropped while Name keeps its old value.
                ShowDialogForValidationResult(validationResult);
            }
        }
    }

    private ValidationErrorType Validate(SignatureViewModel item, string newNameForValidate)
    {
        // Null, "" and whitespace-only input such as "  " all count as EmptyName.
        if (string.IsNullOrWhiteSpace(newNameForValidate))
        {
            return ValidationErrorType.EmptyName;
        }

        // Except drops the edited item, so keeping a row's own name passes. The check uses string
        // ==, which is case-sensitive, so "Work" and "work" do not clash.
        if (signaturesDataGrid.Items.OfType<SignatureViewModel>().Except(new[] { item }).Any(s => s.Name == newNameForValidate))
        {
            return ValidationErrorType.DuplicateName;
        }

        return ValidationErrorType.None;
    }

    internal void CommitEdit()
    {
        // Committing the row raises CellEditEnding with a Commit action, so the same validation
        // runs as when the user presses Enter.
        signaturesDataGrid.CommitEdit(DataGridEditingUnit.Row, exitEditingMode: true);
    }

    private void ShowDialogForValidationResult(ValidationErrorType validationError)
    {
        // None produces no dialog; only the two error kinds show one.
        if (validationError == ValidationErrorType.EmptyName)
        {
            ShowError(signaturesDataGrid, OfficeStrings.OSM_Mail_Signatures_ValidationDialogTitle,
                OfficeStrings.OSM_Mail_Signatures_SignatureCannotBeBlank);
        }
        else if (validationError == ValidationErrorType.DuplicateName)
        {
            ShowError(signaturesDataGrid, OfficeStrings.OSM_Mail_Signatures_ValidationDialogTitle,
                OfficeStrings.OSM_Mail_Signatures_SignatureAlreadyExists);
        }
    }

    private void ShowError(DataGrid dataGrid, string title, string errorMessage)
    {
        // The dialog is owned by the grid's window, and ShowDialog blocks until the user closes
        // it.
        Window window = Window.GetWindow(dataGrid);
        var okDialog = new MessageBoxDialog2
        {
            Title = title,
            Text = errorMessage,
            MessageBoxImage = MessageBoxImage.Error,
            MessageBoxButton = MessageBoxButton.OK,
            Owner = window
        };
        okDialog.ShowDialog();
    }

    #region EditName

    private enum ValidationErrorType
    {
        None,
        EmptyName,
        DuplicateName
    };

    /// <summary>
    /// EditString is seeded here, before the editing TextBox binds to it. Items whose CanEdit is
    /// false never enter edit mode; a free user's edit is the Rename command's, which shows the lock.
    /// </summary>
    private void SignaturesDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
    {
        var item = (SignatureViewModel)e.Row.Item;
        var viewModel = DataContext as SelectSignatureViewModel;
        // The != false test lets the edit through when there is no SelectSignatureViewModel (null)
        // or when IsPremium is true. A CanEdit item blocked only because IsPremium is false goes
        // to the Rename command instead.
        if (item.CanEdit && viewModel?.CurrentUserViewModel.IsPremium != false)
        {
            itemEditing = item;
            EditString = itemEditing.Name;
        }
        else
        {
            e.Cancel = true;
            if (item.CanEdit)
            {
                // Reaching this line with CanEdit true means IsPremium was false, so viewModel
                // cannot be null here.
                viewModel.RenameSignatureCommand.Execute();
            }
        }
    }

    /// <summary>
    /// The editing text box binds to this property. It has no change notification, so it must be
    /// set before that binding reads it.
    /// </summary>
    public string EditString { get; set; }

    internal void SetInitialFocus()
    {
        signaturesDataGrid.Focus();
    }

    #endregion

    #region BeginEdit

    public ICommand BeginEditCommand { get; }

    private void SignaturesGridOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Only the first of the added items is selected. Removals and resets leave the selection
        // alone.
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            signaturesDataGrid.SelectedItem = e.NewItems[0];
        }
    }

    private void SignaturesGrid_OnPreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
    {
        // Selecting the whole old name means typing replaces it rather than adding to it.
        TextBox editBox = e.EditingElement.FindChildByType<TextBox>();
        if (editBox != null)
        {
            editBox.SelectAll();
            editBox.Focus();
        }
    }

    private void TextBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            // Cancelling the row edit raises CellEditEnding with a Cancel action, so Name is not
            // changed. Marking the key handled keeps the grid from processing Escape further.
            signaturesDataGrid.CancelEdit(DataGridEditingUnit.Row);
            e.Handled = true;
        }
    }

    private void SignaturesGrid_OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
    {
        if (e.AddedCells.Any())
        {
            FocusCell(e.AddedCells[0]);
        }
    }

    private void StartEdit()
    {
        // With nothing selected there is no cell to edit, so the command does nothing.
        if (signaturesDataGrid.SelectedCells.Count == 0)
        {
            return;
        }

        signaturesDataGrid.ScrollIntoView(signaturesDataGrid.SelectedItem);
        // Forcing a layout pass after scrolling lets the row be generated, so GetCellContent can
        // find the cell's element before it is focused.
        signaturesDataGrid.UpdateLayout();

        FocusCell(signaturesDataGrid.SelectedCells[0]);
        // BeginEdit on the focused cell raises BeginningEdit, where the premium and CanEdit checks
        // may still cancel the edit.
        signaturesDataGrid.BeginEdit();
    }

    private static void FocusCell(DataGridCellInfo cellInfo)
    {
        var cell = GetDataGridCell(cellInfo);
        cell?.Focus();
    }

    private static DataGridCell GetDataGridCell(DataGridCellInfo cellInfo)
    {
        // A missing column, or content that has not been generated, gives null, and FocusCell then
        // does nothing.
        var cellContent = cellInfo.Column?.GetCellContent(cellInfo.Item);
        return cellContent?.Parent as DataGridCell;
    }

    #endregion
}
