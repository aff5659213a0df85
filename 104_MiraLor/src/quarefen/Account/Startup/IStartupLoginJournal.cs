using System;

namespace QuareFen.Account.Startup
{
    /// <summary>
    /// How often and when the sign-in prompt at startup was last shown (UTC), and marking another showing.
    /// </summary>
    public interface IStartupLoginJournal
    {
        int DisplayCount { get; }

        DateTime LastDisplayed { get; }

        void MarkAsDisplayed();
    }
}
