using System;
using System.Windows;
using MiraLor.Controls.Dialogs.Payment.Failure;

namespace MiraLor.BrivoVia
{
    /// <summary>
    /// A call to the account service that was not made because there is no connection.
    /// </summary>
    public class MSOfflineRequestException : Exception
    {
        private readonly Window owner;

        public MSOfflineRequestException(string message, Window owner) : base(message)
        {
            this.owner = owner;
        }

        public void ShowMustBeConnectedToTheInternetDialog()
        {
            new NoInternetConnectionDialog { Owner = owner }.ShowDialog();
        }
    }
}
