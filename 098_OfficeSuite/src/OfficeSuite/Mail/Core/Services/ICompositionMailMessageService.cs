/*
 * Saves a composed mail message asynchronously and returns a SaveCompositionMailMessageResult.
 */
using System.Threading.Tasks;
using OfficeSuite.Mail.Core.Interfaces;

namespace OfficeSuite.Mail.Core.Services;

public interface ICompositionMailMessageService
{
    Task<SaveCompositionMailMessageResult> SaveAsync(ICompositionMailMessage compositionMailMessage);
}
