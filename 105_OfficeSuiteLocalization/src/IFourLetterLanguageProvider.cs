/*
 * Declares a contract whose implementers expose a read-only language code string.
 */
namespace QuareFen.Core.Contracts.Interfaces;

public interface IFourLetterLanguageProvider
{
    string Code { get; }
}
