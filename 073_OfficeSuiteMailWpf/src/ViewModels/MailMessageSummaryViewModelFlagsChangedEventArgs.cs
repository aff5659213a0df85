/*
 * Carries, for the summary view model's static flag events, the XOR of the old and new combined
 * flags, plus an Index value.
 */
using System;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailMessageSummaryViewModelFlagsChangedEventArgs : EventArgs
    {
        public MailMessageSummaryViewModelFlagsChangedEventArgs()
        {
        }

        public int Index
        {
            get;
            set;
        }

        public MailMessageFlags FlagsChanged 
        { 
            get;
            set;
        }
    }
}
