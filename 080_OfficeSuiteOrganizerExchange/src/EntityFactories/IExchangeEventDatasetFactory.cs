/*
 * Contract that builds one EventDataset for an account and folder id from a read-only list of
 * Exchange appointments.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Exchange.EntityFactories
{
	internal interface IExchangeEventDatasetFactory
	{
		EventDataset Create(Account account, ulong folderId, IReadOnlyList<Appointment> appointments);
	}
}
