/*
 * Abstract base for payment request records. Object initializers must set each required member or
 * the code does not compile. Account, token, exchange code and screen name are optional and stay
 * null when unset.
 */
using QuareFen.BrivoVia.Data;

namespace MiraLor.OfficeSuiteUrl.WebParams;

public abstract record PaymentCommonParams
{
    public required DeviceInfo2 DeviceInfo { get; init; }
    public required string TriggeredBy { get; init; }
    public required string DiscountCode { get; init; }
    public required string DeviceId { get; init; }
    public required string AbTestGroup { get; init; }
    public required bool IsTrialAvailable { get; init; }
    public required string Flow { get; init; }
    public required string Region { get; init; }
    public required string RegionalFormat { get; init; }
    public string Account { get; init; }
    public string AccountToken { get; init; }
    public string ExchangeCode { get; init; }
    public string ScreenName { get; init; }
}
