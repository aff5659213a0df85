/*
 * Defines validation shared by the incoming and outgoing server view models through
 * IMailServerConfig: server address and username are required, and the port must lie in range.
 */
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Organizer.App.ViewModels.AccountSetup;
using OfficeSuite.Organizer.Wpf.Validation;

namespace OfficeSuite.Organizer.App.Validation.AccountSetup
{
    public class MailServerValidator<T> : LocalizedBaseValidator where T : IMailServerConfig
    {
        private const int MaximumPort = 65535;
        public MailServerValidator(MiraLor.Localization.ILocalization localization) 
            : base(localization)
        {

        }

        public override void InitializeRules()
        {

            AddNonEmptyRule("ServerAddress", LStr("FieldRequired"));
            // Both bounds are inclusive: 0 and 65535 pass, while -1 or 65536 fail with the
            // localized InvalidPort text.
            Rules.Add("ServerPort", LStr("InvalidPort"), (T x) => x.ServerPort >= 0 && x.ServerPort <= MaximumPort);
            AddNonEmptyRule("Username", LStr("FieldRequired"));
        }
    }
}
