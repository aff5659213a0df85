#nullable enable
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Presentation.Settings
{
    /// <summary>
    /// One page of a settings dialog: loaded when first shown, validated and then written back
    /// when the dialog saves.
    /// </summary>
    public interface ISettingsPageViewModel : IAsyncLoadable
    {
        Task ActivateAsync(CancellationToken cancellationToken);
        Task DeactivateAsync(CancellationToken cancellationToken);
        Task<bool> ValidateAsync(CancellationToken cancellationToken);
        Task UpdateSourceAsync(object? context, CancellationToken cancellationToken);
    }
}
