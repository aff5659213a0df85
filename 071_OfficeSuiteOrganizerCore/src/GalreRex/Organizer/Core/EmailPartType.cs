using System;
using System.ComponentModel;

namespace OfficeSuite.Organizer.Core
{
    /*
     https://tools.ietf.org/html/rfc2045
     https://tools.ietf.org/html/rfc2046

     Content-Type: text/plain; charset="UTF-8"
     Content-Type: text/plain; name=file.txt
     Content-Type: text/plain; charset=ISO-8859-1
     Content-Type: text/plain; charset=US-ASCII; format=flowed
     Content-Type: text/plain; charset=UTF-8; reply-type=original
     */

    public enum EmailPartType
    {
        // Note that each value is doubled, this is important for Flagging!
        [Description("")]
        Unknown = 0,
        /// <summary>
        /// Description gives the MIME media type each value stands for.
        /// </summary>
        [Description("text/plain")]
        TextPlain = 16, //5bits
        [Description("text/html")]
        TextHtml = 32, //6bits
        [Description("message/rfc822")]
        MessageRfc822 = 64, //7bits
        [Description("text/calendar")]
        TextCalendar = 128, //8bits
        /// <summary>
        /// Carries only the top-level type, without a subtype.
        /// </summary>
        [Description("multipart")]
        Multipart = 256, //9bits
    }
}
