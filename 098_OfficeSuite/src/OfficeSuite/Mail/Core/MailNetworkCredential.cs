/*
 * NetworkCredential that also carries whether the connection should authenticate at all; the
 * username and password go to the base class.
 */
using System.Net;

namespace OfficeSuite.Mail.Core
{
    public class MailNetworkCredential : NetworkCredential
    {
        public MailNetworkCredential(string username, string password, bool requiresAuthentication) : base(username, password)
        {
            RequiresAuthentication = requiresAuthentication;
        }
        
        public bool RequiresAuthentication { get; set; }
    }
}
