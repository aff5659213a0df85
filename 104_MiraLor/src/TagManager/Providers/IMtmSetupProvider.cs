namespace MiraLor.TagManager.Providers;

/// <summary>
/// A tag manager configuration provider that also hands on the tag manager setup of a web paywall
/// (MiraLor.Cloud.MtmSetup); the editions' registrations map it to their configuration provider.
/// No caller reads from it yet, so it declares no member.
/// </summary>
public interface IMtmSetupProvider
{
}
