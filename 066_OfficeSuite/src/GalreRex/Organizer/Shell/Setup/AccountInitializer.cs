/*
 * Pairs two delegates for an account: one to set it up and one to release it.
 */
using System;
using OfficeSuite.Organizer.Core;

namespace GalreRex.Organizer.Shell.Setup
{
    internal class AccountInitializer
    {
        public Action<IAccount> Initialize { get; set; }
        public Action<IAccount> Release { get; set; }
    }
}
