/*
 * Immutable pairing of an account with a read-only list of event datasets, both set once in the
 * constructor and exposed through get-only properties.
 */
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Calendar.Wpf.Controls.ScheduleView
{
    internal class AccountDatasets

    {
        public AccountDatasets(Account account, IReadOnlyList<EventDataset> datasets)
        {
            Account = account;
            Datasets = datasets;
        }

        public Account Account { get; }

        public IReadOnlyList<EventDataset> Datasets { get; }
    }
}
