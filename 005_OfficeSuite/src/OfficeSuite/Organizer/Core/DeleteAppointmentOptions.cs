/*
 * Holds options for deleting an appointment; sending email is on unless a caller turns it off.
 */
namespace OfficeSuite.Organizer.Core;

public class DeleteAppointmentOptions
{
    public bool SendEmail { get; set; } = true;
}
