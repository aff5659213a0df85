using System;

namespace SynchronizerApp.AutomationTesting
{
    /// <summary>
    /// Marks a type in charge with showing test dialogs.
    /// </summary>
    public class TestDialogsProviderAttribute : Attribute
    {
    }
}
