/*
 * Activates a key asynchronously, given who triggered it, and returns an ActivationResult. The
 * enum lists success, error and invalid one-off outcomes.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs.GoPremium.ActivateWithKey
{
    public enum ActivationResultType
    {
        Success,
        Error,
        InvalidOneOff,
    }
    public interface IKeyActivator
    { 
        Task<ActivationResult> ActivateWithKeyAsync(string activationKey, string triggeredBy, CancellationToken cancellationToken = default);
    }
}
