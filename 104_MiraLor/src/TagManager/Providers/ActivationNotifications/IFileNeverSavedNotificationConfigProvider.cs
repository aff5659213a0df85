namespace MiraLor.TagManager.Providers.ActivationNotifications;

/// <summary>
/// The remote configuration of the reminder shown to a user who has never saved a file
/// before the trial ends (the times it was shown are kept in IActivationNotificationSettings).
/// No caller reads a value of it yet.
/// </summary>
public interface IFileNeverSavedNotificationConfigProvider
{
}
