/*
 * Tries to read appointment content and its method from a PST message, returning whether it
 * succeeded.
 */
using XstReader;

namespace OfficeSuite.Organizer.Import.Pst
{
    internal interface IMessageAppointmentContentReader
    {
        bool TryReadContent(PstMessage pstMessage, out string content, out string method);
    }
}
