using System;
using Quarefen.PublisherStorage.Data;
using Quarefen.PublisherStorage.EventArguments;

namespace Quarefen.PublisherStorage.Settings
{
    /// <summary>
    /// Reads and changes the publisher settings that the programs share. Changed is raised for
    /// every change, also one that another program made, and may come on any thread.
    /// </summary>
    public interface IPublisherSettingsStore
    {
        event EventHandler<PublisherSetttingsEventArgs> Changed;

        PublisherSettings Read();

        /// <summary>
        /// Hands the current settings to the update; they are written only when it returns true.
        /// </summary>
        void Save(Func<PublisherSettings, bool> update);
    }
}
