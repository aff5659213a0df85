/*
 * Shared rules for a mail server form of type T: the server address and username must be filled,
 * and the port must lie within the valid TCP range.
 */
using MiraLor.Localization;
using GalreRex.Mail.Wpf.ViewModels.AccountSetup;

namespace GalreRex.Mail.Wpf.Validation.AccountSetup
{
    public class MailServerValidator<T> : LocalizedBaseValidator where T : IMailServerConfig
    {
        private const int MaximumPort = 65535;
        public MailServerValidator(ILocalization localization) : base(localization)
        {
        }

        public override void InitializeRules()
        {
            AddNonEmptyRule("ServerAddress", LStr("FieldRequired"));
            // The bounds are inclusive: 0 and 65535 pass, while 65536 or -1 fails with the
            // localized "InvalidPort" message.
            Rules.Add<T>("ServerPort", LStr("InvalidPort"), x => x.ServerPort >= 0 && x.ServerPort <= MaximumPort);
            AddNonEmptyRule("Username", LStr("FieldRequired"));
        }
    }
}
