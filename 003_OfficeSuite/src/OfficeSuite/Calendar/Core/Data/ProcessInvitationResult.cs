/*
 * Outcome of handling an invitation: a success flag plus reply emails, starting with an empty
 * list.
 */
using OfficeSuite.Organizer.Core;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.Data
{
    public class ProcessInvitationResult
    {
        public ProcessInvitationResult()
        {
            AutoResponses = new List<EmailData>();
        }
        public bool OperationSucceeded { get; set; }
        public List<EmailData> AutoResponses { get; }
    }
}
