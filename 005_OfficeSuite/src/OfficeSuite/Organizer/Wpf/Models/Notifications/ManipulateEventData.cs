/*
 * Payload that locates an appointment to change: search criteria, identifier, optional folder and
 * exception date.
 */
namespace OfficeSuite.Organizer.Wpf.Models.Notifications
{
	using System;

	public sealed class ManipulateEventData : EventData
	{
		public DateTime ExceptionDate { get; set; }

		public FindAppointmentBy Criteria { get; set; }

		public object Identifier { get; set; }

		public ulong? FolderId { get; set; }
	}
}
