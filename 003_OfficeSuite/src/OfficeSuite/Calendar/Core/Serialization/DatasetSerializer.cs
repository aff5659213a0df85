/*
 * Turns event datasets into iCalendar output. The public methods ask the adapter factory for an
 * Ical.Net calendar, and the two stream overloads also set its method to REQUEST. The private
 * Serialize then writes the calendar text as UTF-8 into a stream from the injected factory and
 * rewinds it for reading.
 */
using Ical.Net;
using Ical.Net.Serialization;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Framework.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Text;
using OfficeSuite.Calendar.Core.Adapters;
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Calendar.Storage.Entities;

namespace OfficeSuite.Calendar.Core.Serialization
{
    internal class DatasetSerializer : IDatasetSerializer
    {
        private readonly IMemoryStreamFactory recyclableMemoryStreamFactory;
        private readonly ICalNetAdapterFactory calNetAdapterFactory;

        public DatasetSerializer(
            IMemoryStreamFactory recyclableMemoryStreamFactory,
            ICalNetAdapterFactory calNetAdapterFactory)
        {
            this.recyclableMemoryStreamFactory = recyclableMemoryStreamFactory;
            this.calNetAdapterFactory = calNetAdapterFactory;
        }

        private Stream Serialize(Ical.Net.Calendar calendar)
        {
            Stream result = null;

            var content = calendar.GetSerializedContent();
            // Null or empty content yields a null stream rather than an empty one, so callers of
            // the stream overloads must handle null.
            if (!string.IsNullOrEmpty(content))
            {
                // The stream is returned without being disposed here, so the caller owns it and
                // must dispose it.
                result = recyclableMemoryStreamFactory.GetStream();
                // leaveOpen is true, so disposing the writer flushes the text without closing the
                // stream that is returned.
                using (var stream = new StreamWriter(result, Encoding.UTF8, content.Length, true))
                {
                    stream.Write(content);
                }

                // Without this rewind, the caller would start reading at the end of the written
                // text and get nothing.
                result.Position = 0;
            }

            return result;
        }

        public Stream Serialize(EventDataset dataset)
        {
            var calendar = calNetAdapterFactory.CreateAdapter(dataset, options =>
            {
                options.SetMethod("REQUEST");
            });

            return Serialize(calendar);
        }

        public Stream Serialize(IEnumerable<EventDataset> datasets)
        {
            var calendar = calNetAdapterFactory.CreateAdapter(datasets, options =>
            {
                options.SetMethod("REQUEST");
            });

            return Serialize(calendar);
        }

        public string SerializeToString(EventDataset dataset)
        {
            // No options callback is passed, so unlike the stream overloads this path does not set
            // the REQUEST method. A null adapter result becomes a null string.
            var calendar = calNetAdapterFactory.CreateAdapter(dataset);
            if (calendar is null)
            {
                return null;
            }

            return calendar.GetSerializedContent();
        }
    }
}
