using System.Windows.Input;

namespace MiraLor.Banderols.UI.PossibleDataLossBanderol;

/// <summary>
/// Warns that saving in the opened file's format (a CSV file) may lose data; the banderols view
/// model that shows it is handed in, and its close button closes it there.
/// </summary>
public class PossibleDataLossBanderolViewModel : BanderolViewModel
{
    public PossibleDataLossBanderolViewModel(IBanderolsViewModel banderolsViewModel)
    {
        CloseCommand = new DelegateCommand(() => banderolsViewModel.CloseBanderolCommand.Execute(this));
    }

    public ICommand CloseCommand { get; }
}
