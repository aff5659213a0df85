/*
 * Dictionary type keyed by InfoMessageParam values, each mapped to an InfoMessageText.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.Models
{
    public class InfoMessageParametersDictionary : Dictionary<Enums.InfoMessageParam, InfoMessageText>
    {
    }
}
