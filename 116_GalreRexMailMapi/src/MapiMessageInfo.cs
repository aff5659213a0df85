/*
 * Carries one outgoing message in managed form, whether it arrived through the ANSI or the Unicode
 * MAPI structure.
 */
using System;
using System.Collections.Generic;

namespace GalreRex.Mail.Mapi
{
    public class MapiMessageInfo
    {
        public string Subject { get; set; }
        public string Note { get; set; }
        public string MessageType { get; set; }
        public DateTime DateReceived { get; set; }
        
        public IEnumerable<MapiRecipientInfo> Recipients { get; set; }
        public MapiRecipientInfo Sender { get; set; }
        public IEnumerable<MapiFileInfo> Files { get; set; }
    }
}
