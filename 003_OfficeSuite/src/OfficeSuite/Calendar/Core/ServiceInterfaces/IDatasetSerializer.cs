/*
 * Serializes one or many event datasets to a stream, or a single dataset to a string.
 */
using System.IO;
using OfficeSuite.Calendar.Storage.Data;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces;

public interface IDatasetSerializer
{
    Stream Serialize(EventDataset dataset);
    Stream Serialize(IEnumerable<EventDataset> datasets);
    string SerializeToString(EventDataset dataset);
}
