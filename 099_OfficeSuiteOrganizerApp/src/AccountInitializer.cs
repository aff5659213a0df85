/*
 * Holds two private account callbacks, one named for initializing an account and one for releasing
 * it.
 */
using OfficeSuite.Organizer.Core;
using System;

namespace OfficeSuite.Organizer.App
{
    internal class AccountInitializer
    {
        private Action<IAccount> Initialize { get; set; }
        private Action<IAccount> Release { get; set; }
    }
}
