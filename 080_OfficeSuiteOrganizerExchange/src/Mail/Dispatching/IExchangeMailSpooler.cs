/*
 * Joins the inbound and outbound spooler contracts and adds a notification-subscription refresh
 * request.
 */
using OfficeSuite.Mail.Core;

namespace OfficeSuite.Organizer.Exchange.Mail.Dispatching;

public interface IExchangeMailSpooler : IInboundSpooler, IOutboundSpooler
{
    void RequestNotificationSubscriptionRefresh();
}
