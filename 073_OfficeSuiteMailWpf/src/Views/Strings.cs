namespace OfficeSuite.Mail.Wpf.Views;

/// <summary>
/// The ids of the locked features that the mail views ask the locked-feature dialog about; each is
/// an id that the Organizer's OrganizerLockedFeatures registers.
/// </summary>
internal static class Strings
{
    public const string LockedFeatureType_AddCustomSignature = "Add Custom Signature";
}
