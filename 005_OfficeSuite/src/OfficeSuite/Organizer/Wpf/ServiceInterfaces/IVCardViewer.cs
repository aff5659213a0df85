/*
 * Shows a vCard given as a string, for an account and a parent window.
 */
using OfficeSuite.Organizer.Common.Data;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface IVCardViewer
    {
        void Show(Account account, string vcardString, Window parentWindow);
    }
}
