using System.Collections.Generic;
using System.Text.Json.Serialization;
using OfficeSuite.BrivoVia.Conversions;

namespace OfficeSuite.BrivoVia.Data;

/// <summary>
/// Cursor is null-capable, so a null cursor can stand for no further page.
/// </summary>
public interface IPager<out T>
{
    public string? Cursor { get; }
    public IEnumerable<T> Items { get; }
}

/// <summary>
/// Lenient reads turn bad or missing values into invalid, the zero member.
/// </summary>
[JsonConverter(typeof(LenientEnumConverter<KeyStatus>))]
public enum KeyStatus
{
    [JsonStringEnumMemberName("invalid")]
    invalid,
    [JsonStringEnumMemberName("noMatchingFeatures")]
    noMatchingFeatures,
    [JsonStringEnumMemberName("exhausted")]
    exhausted,
    [JsonStringEnumMemberName("available")]
    available
}

/// <summary>
/// Members start at 1, so the default of zero matches no named kind; a lenient read of an unknown
/// value gives that unnamed zero.
/// </summary>
[JsonConverter(typeof(LenientEnumConverter<LoginKind>))]
public enum LoginKind
{
    [JsonStringEnumMemberName("email")]
    email = 1,
    [JsonStringEnumMemberName("facebook")]
    facebook = 2,
    [JsonStringEnumMemberName("google")]
    google = 3,
    [JsonStringEnumMemberName("phoneNumber")]
    phoneNumber = 4,
    [JsonStringEnumMemberName("apple")]
    apple = 5,
    [JsonStringEnumMemberName("exchangeCode")]
    exchangeCode = 6,
    /// <summary>
    /// Signed in with the account service's own account (e-mail and password, or a registration
    /// by e-mail alone).
    /// </summary>
    [JsonStringEnumMemberName("brivoVia")]
    BrivoVia = 7,
    /// <summary>
    /// Signed in with a premium account given on the Organizer's command line (its PremiumLoginService).
    /// </summary>
    QuareFenPremium = 8
}
