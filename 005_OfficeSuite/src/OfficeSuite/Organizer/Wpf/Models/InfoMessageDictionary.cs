/*
 * Dictionary type keyed by InfoMessage values, each mapped to an InfoMessageText.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.Wpf.Models
{
    public class InfoMessageDictionary : Dictionary<Enums.InfoMessage, InfoMessageText>
    {
    }
}
