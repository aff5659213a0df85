/*
 * Event data for summary flag changes; FlagsChanged holds the bits that flipped, and Index is a
 * plain settable integer.
 */
using OfficeSuite.Mail.Common.Enums;
using System;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailMessageSummaryViewModelFlagsChangedEventArgs : EventArgs
    {
        public int Index { get; set; }

        public MailMessageFlags FlagsChanged { get; set; }
    }
}
