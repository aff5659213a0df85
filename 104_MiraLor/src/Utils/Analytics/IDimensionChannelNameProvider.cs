namespace MiraLor.Utils.Analytics;

/// <summary>
/// The channel the analytics and the upgrade flow name the install by (null when it has none).
/// </summary>
public interface IDimensionChannelNameProvider
{
    string? Get();
}
