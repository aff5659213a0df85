/*
 * Data context that adds one key-value repository, AccountSettings, to the data, attach and
 * disposal contracts it inherits.
 */
using System;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Organizer.Storage.Data
{
    public interface IAccountSettingsDbContext : IDataContext, IDataSource, IAttachSource, IDisposable
    {
        public IKeyValueEntityRepository AccountSettings { get; }
    }    
}
