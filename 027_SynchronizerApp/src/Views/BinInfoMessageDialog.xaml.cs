/*
 * Message box dialog with a check box and two buttons. Each button stores its choice and closes
 * the window, and GetResult pairs that choice with the check box state. The choice starts as
 * GotIt, so closing the window any other way reports GotIt, and an unset check box counts as
 * unchecked.
 */
using System.Windows;
using QuareFen.Wpf.Dialogs;
using SynchronizerApp.Dialogs.DialogResults;

namespace SynchronizerApp.Views;
public partial class BinInfoMessageDialog : CheckBoxMessageBoxDialog2WindowBase {

    private BinInfoChoiceResult result;

    public BinInfoMessageDialog() {
        InitializeComponent();
        
        result = BinInfoChoiceResult.GotIt;
    }

    protected override System.Windows.Controls.CheckBox CheckBox => CheckBoxInternal;

    public override object GetResult()
    {
        return new BinInfoMessageDialogResult(result, CheckBox.IsChecked.GetValueOrDefault());
    }

    private void OpenBinButtonClick(object sender, RoutedEventArgs e) {
        result = BinInfoChoiceResult.OpenInWeb;
        Close();
    }
    
    private void GotItButtonClick(object sender, RoutedEventArgs e) {
        result = BinInfoChoiceResult.GotIt;
        Close();
    }
}
