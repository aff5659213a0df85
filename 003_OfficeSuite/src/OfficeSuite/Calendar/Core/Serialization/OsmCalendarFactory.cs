/*
 * Three ICalendarFactory variants deserialize a stream and return the first calendar found, or
 * null when there is none. The plain factory uses the default deserializer, while the Exchange and
 * Graph factories both use the Exchange one.
 */
using System.IO;
using System.Linq;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Calendar.Core.Serialization;

internal class OsmCalendarFactory : ICalendarFactory
{
    public ICalendar Load(StreamReader reader) =>
        OsmDeserializer.Default.Deserialize(reader).OfType<ICalendar>().FirstOrDefault();
}

internal class OsmExchangeCalendarFactory : ICalendarFactory
{
    public ICalendar Load(StreamReader reader) =>
        OsmDeserializer.DefaultExchange.Deserialize(reader).OfType<ICalendar>().FirstOrDefault();
}

internal class OsmGraphCalendarFactory : ICalendarFactory
{
    public ICalendar Load(StreamReader reader) =>
        OsmDeserializer.DefaultExchange.Deserialize(reader).OfType<ICalendar>().FirstOrDefault();
}
