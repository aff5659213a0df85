/*
 * Limits translation by symbol count. A check returns Success or names the per-mail or per-user
 * limit that was hit, and a separate call adds symbols to the user's translated count.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core.Interfaces;

public enum MailTranslationsRateLimiterResult
{
    Success,
    MaxSymbolsPerMailLimitReached,
    MaxSymbolsPerUserLimitReached,
}

public interface IMailTranslationsRateLimiter
{
    Task<MailTranslationsRateLimiterResult> CheckLimitsAsync(int symbolsToTranslateCount);

    Task AddToTranslatedSymbolsPerUserAsync(int symbolsCount);
}
