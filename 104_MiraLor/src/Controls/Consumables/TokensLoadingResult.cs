/*
 * Outcome of loading a token balance, with None as zero.
 */
namespace MiraLor.Controls.Consumables;

public enum TokensLoadingResult
{
    None = 0,
    Success = 1,
    Failed = 2,
    UnknownBalance = 3,
}
