/*
 * Adapts Paraphrase to OperationViewModel: each StartAsync creates a new cancellation token and
 * awaits the view model's paraphrase with it.
 */
using MiraLor.Cloud;
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs.AIAssistant;

public class ParaphraseOperationViewModel : OperationViewModel
{
    private readonly AIAssistantViewModel viewModel;

    public ParaphraseOperationViewModel(AIAssistantViewModel viewModel)
    {
        this.viewModel = viewModel;
        IsIndeterminate = true;
    }

    public override async Task StartAsync()
    {
        await viewModel.Paraphrase(CreateNewCancellationToken().Token);
    }
}
