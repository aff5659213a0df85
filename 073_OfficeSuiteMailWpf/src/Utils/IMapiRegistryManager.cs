/*
 * Checks the default mail client setting and raises events to prompt for it or confirm it.
 */
using System;

namespace OfficeSuite.Mail.Wpf.Utils;

public interface IMapiRegistryManager
{
    void EnsureIsDefaultMailClient();

    event EventHandler DefaulMailClientConfirmed;

    event EventHandler PromptForDefaultMailClient;
}
