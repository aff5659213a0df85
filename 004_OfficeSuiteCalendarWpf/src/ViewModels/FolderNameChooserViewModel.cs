/*
 * Backs a dialog that asks for a folder name. Choosing sets DialogResult to true and cancelling
 * sets it to false; both then raise CloseInteraction so the view can close, after which callers
 * read DialogResult and FolderName. The choose command stays disabled while the name is blank.
 */
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using Prism.Commands;
using Prism.Mvvm;
using System.Globalization;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Wpf.ViewModels
{
  public class FolderNameChooserViewModel : BindableBase
  {
    private string folderName;
    private bool? dialogResult;

    public InteractionRequest CloseInteraction { get; } = new InteractionRequest();

    public FolderNameChooserViewModel(ILogger logger)
    {
      this.CancelCommand = new DelegateCommand(
        () =>
        {
          // The returned task is not awaited, so the command returns right away.
          this.Cancel().Forget(logger);
        });

      this.ChooseFolderNameCommand = new DelegateCommand(
        () =>
        {
          this.ChooseFolderName().Forget(logger);
        },
        this.CanChooseFolderName);
    }

    public string FolderName
    {
      get
      {
        return this.folderName;
      }

      set
      {
        if (this.SetProperty(ref this.folderName, value))
        {
          // Runs only when the text actually changed, and it re-checks CanChooseFolderName so the
          // command enables or disables as the user types.
          this.ChooseFolderNameCommand.RaiseCanExecuteChanged();
        }
      }
    }

    public bool? DialogResult
    {
      get
      {
        return this.dialogResult;
      }

      set
      {
        // Unlike SetProperty, this raises a notification on every assignment, even when the value
        // is the same.
        this.dialogResult = value;
        this.RaisePropertyChanged(nameof(this.DialogResult));
      }
    }

    private Task Cancel()
    {
      this.DialogResult = false;
      return this.CloseInteraction.RaiseAsync();
    }

    private Task ChooseFolderName()
    {
      // The result is set before the close interaction is raised, so handlers that react to
      // closing already see it.
      this.DialogResult = true;
      return this.CloseInteraction.RaiseAsync();
    }

    private bool CanChooseFolderName()
    {
      // For example, "   " keeps the command disabled and "A" enables it.
      return !string.IsNullOrWhiteSpace(this.FolderName);
    }

    public DelegateCommand ChooseFolderNameCommand
    {
      get;
      private set;
    }

    public DelegateCommand CancelCommand
    {
      get;
      private set;
    }
  }
}
