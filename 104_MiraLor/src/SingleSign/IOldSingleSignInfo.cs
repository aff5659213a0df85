/*
 * Single sign-in data with change notification: account id, token and login kind.
 */
using System.ComponentModel;

namespace MiraLor.SingleSign;

public interface IOldSingleSignInfo : INotifyPropertyChanged
{
    string AccountId { get; set; }

    string Token { get; set; }

    OfficeSuite.BrivoVia.Data.LoginKind LoginType { get; set; }
}
