/*
 * Stands for "no signature", with id 0 and an empty name.
 */
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Mail.Wpf.ViewModels.SignatureManager
{
    public class NullSignatureViewModel : ISignatureEntry
    {
        public ulong Id => 0;
        public string Name => string.Empty;
    }
}
