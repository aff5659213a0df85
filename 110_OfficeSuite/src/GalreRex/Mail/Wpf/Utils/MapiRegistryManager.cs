/*
 * Checks whether the current user's default mail client registry value equals the application name
 * from global settings. A match raises a confirmation event. Otherwise prompt subscribers get the
 * chance to request the change, and the value is written when they agree.
 */
using System;
using Microsoft.Win32;
using GalreRex.Mail;
using OfficeSuite.Organizer.Configuration;

namespace GalreRex.Mail.Wpf.Utils
{
    public class MapiRegistryManager : IMapiRegistryManager, OfficeSuite.Mail.Wpf.Utils.IMapiRegistryManager
    {
        private const string CurrentUserDefaultMailRegistryKey = "HKEY_CURRENT_USER\\Software\\Clients\\Mail";
        /// <summary>
        /// Taken from IGlobalSettings.ApplicationName; this is the value both read and written
        /// under the registry key.
        /// </summary>
        private readonly string DefaultMailClientValue;
        private IGlobalSettings globalSettings;

        public event EventHandler DefaulMailClientConfirmed;
        public event EventHandler PromptForDefaultMailClient;

        public MapiRegistryManager(IGlobalSettings globalSettings)
        {
            this.globalSettings = globalSettings;
            DefaultMailClientValue = globalSettings.ApplicationName;
            
        }

        private bool IsDefaultMailClientForCurrentUser()
        {
            // A null value name reads the key's default value. A missing value yields String.Empty
            // and a missing key yields null, so neither matches unless the application name is
            // empty. The comparison ignores case.
            return String.Equals(Registry.GetValue(CurrentUserDefaultMailRegistryKey, null, String.Empty) as string, DefaultMailClientValue, StringComparison.InvariantCultureIgnoreCase);
        }

        private void SetAsDefaultMailClientForCurrentUser()
        {
            // SetValue creates the key if it does not yet exist.
            Registry.SetValue(CurrentUserDefaultMailRegistryKey, null, DefaultMailClientValue);
        }

        public void EnsureIsDefaultMailClient()
        {
            if (IsDefaultMailClientForCurrentUser())
            {
                DefaulMailClientConfirmed?.Invoke(this, new EventArgs());
                return;
            }

            // With no prompt subscribers, nothing is asked and the registry is left unchanged.
            if (PromptForDefaultMailClient != null)
            {
                var args = new DefaultMailClientCheckEventArgs();
                // Handlers run synchronously, so args reflects every subscriber's answer when it
                // is read below.
                PromptForDefaultMailClient(this, args);
                if (args.SetAsDefaultMailClient)
                {
                    SetAsDefaultMailClientForCurrentUser();
                }
            }
        }
    }
}
