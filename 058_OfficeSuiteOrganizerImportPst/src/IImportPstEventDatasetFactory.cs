/*
 * Maps one PST appointment read through XstReader to a calendar EventDataset.
 */
using OfficeSuite.Calendar.Storage.Data;
using XstReader;

namespace OfficeSuite.Organizer.Import.Pst
{
    internal interface IImportPstEventDatasetFactory
    {
        EventDataset Create(PstAppointment pstAppointment);
    }
}
