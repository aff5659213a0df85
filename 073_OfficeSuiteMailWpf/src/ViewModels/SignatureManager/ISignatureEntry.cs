namespace OfficeSuite.Mail.Wpf.ViewModels.SignatureManager;

public interface ISignatureEntry
{
    /// <summary>
    /// Gets the signature entry identifier.
    /// </summary>
    ulong Id { get; }

    /// <summary>
    /// Gets the display name.
    /// </summary>
    string Name { get; }
}
