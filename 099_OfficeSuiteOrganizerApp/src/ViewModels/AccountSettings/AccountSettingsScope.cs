using System;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.Interfaces;

namespace OfficeSuite.Organizer.App.ViewModels.AccountSettings
{
    /// <summary>
    /// The services of one account's settings window: its connection testers come from the window's own child scope,
    /// which Dispose tears down.
    /// </summary>
    public class AccountSettingsScope : IAccountSettingsScope
    {
        private readonly Action teardown;
        private readonly Func<ServerType, IConnectionTester> connectionTesterProvider;

        public AccountSettingsScope(Action teardown, Func<ServerType, IConnectionTester> connectionTesterProvider)
        {
            this.teardown = teardown;
            this.connectionTesterProvider = connectionTesterProvider;
        }

        public IConnectionTester GetConnectionTester(ServerType serverType) => connectionTesterProvider(serverType);

        public void Dispose() => teardown();
    }
}
