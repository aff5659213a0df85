using System;
using Ical.Net.Serialization;
using Ical.Net.Serialization.DataTypes;

namespace OfficeSuite.Calendar.Core.iCalendar
{
    /// <summary>
    /// The calendar serializer that also writes the extended event's values: an alternative (HTML) description
    /// (X-ALT-DESC, X-ALT-COMMENT) is written as its text.
    /// </summary>
    internal class ExtendedCalendarSerializer : CalendarSerializer
    {
        public ExtendedCalendarSerializer()
            : base(CreateContext())
        {
        }

        private static SerializationContext CreateContext()
        {
            var context = new SerializationContext();
            context.SetService(new ExtendedSerializerFactory());
            return context;
        }

        private sealed class ExtendedSerializerFactory : SerializerFactory
        {
            public override ISerializer Build(Type objectType, SerializationContext ctx)
            {
                return objectType == typeof(ExtendedAlternativeDescription)
                    ? new AlternativeDescriptionSerializer(ctx)
                    : base.Build(objectType, ctx);
            }
        }

        private sealed class AlternativeDescriptionSerializer : StringSerializer
        {
            public AlternativeDescriptionSerializer(SerializationContext ctx)
                : base(ctx)
            {
            }

            public override string SerializeToString(object obj) => base.SerializeToString(((ExtendedAlternativeDescription)obj).Html);
        }
    }
}
