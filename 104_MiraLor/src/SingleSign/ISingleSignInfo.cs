/*
 * Login identity (account id, token and login kind) that raises property change notifications.
 */
using System.ComponentModel;

using OfficeSuite.BrivoVia.Data;

namespace MiraLor.SingleSign
{
    public interface ISingleSignInfo: INotifyPropertyChanged
    {
        string AccountId { get; set; }
        string Token { get; set; }
        LoginKind LoginType { get; set; }
    }
}
