using System.Threading.Tasks;
using OfficeSuite.Mail.Core.Interfaces;

namespace OfficeSuite.Mail.Core.Services;

/// <summary>
/// Base of the services that save a message being composed: into the temporary account, or as a
/// draft of the account it is sent from.
/// </summary>
internal abstract class CompositionMailMessageService : ICompositionMailMessageService
{
    public abstract Task<SaveCompositionMailMessageResult> SaveAsync(ICompositionMailMessage compositionMailMessage);
}
