using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces
{
    /// <summary>
    ///     Provides methods to access and modify full event datasets.
    /// </summary>
    public interface IEventDatasetUtils
    {
        /// <summary>
        ///     Get an event dataset.
        /// </summary>
        /// <param name="uniqueIdentifier">The unique identifier of the dataset to use.</param>
        /// <param name="options">Builder callback to add options to the dataset build query.</param>
        /// <returns>
        ///     The <see cref="EventDataset" /> related to the <paramref name="uniqueIdentifier" />. Returns null if
        ///     <paramref name="uniqueIdentifier" /> is null or empty.
        /// </returns>
        EventDataset GetDataset(string uniqueIdentifier, Action<DataSetOptionsBuilder> options = null);
        /// <summary>
        ///     Get an event dataset.
        /// </summary>
        /// <param name="eventId">The event identifier of the dataset to use.</param>
        /// <param name="options">Builder callback to add options to the dataset build query.</param>
        /// <returns>
        ///     The <see cref="EventDataset" /> containing the event related to the <paramref name="eventId" />.
        /// </returns>
        EventDataset GetDataset(int eventId, Action<DataSetOptionsBuilder> options = null);
        /// <summary>
        ///     Get a collection of event datasets.
        /// </summary>
        /// <param name="uniqueIdentifiers">The unique identifiers of the datasets to get.</param>
        /// <param name="options">Builder callback to add options to the dataset build query.</param>
        /// <returns>
        ///     A collection of <see cref="EventDataset" /> related to the
        ///     <paramref name="uniqueIdentifiers" />.
        /// </returns>
        IReadOnlyList<EventDataset> GetDatasets(IEnumerable<string> uniqueIdentifiers, Action<DataSetOptionsBuilder> options = null);
        /// <summary>
        ///     Save an event dataset.
        /// </summary>
        /// <param name="eventDataset">The event dataset to save.</param>
        /// <remarks>
        ///     This saves an event dataset as new in the data storage.
        /// </remarks>
        void Save(EventDataset eventDataset);
        /// <summary>
        ///     Update an event dataset.
        /// </summary>
        /// <param name="originalDataset">The dataset to use to compare changes against.</param>
        /// <param name="updatedDataset">The dataset to save changes for.</param>
        /// <param name="syncFlag">The flag to use when modifying the dataset.</param>
        /// <remarks>
        ///     This updates changes of an event dataset, measuring against an original dataset to determine changes.
        /// </remarks>
        void Update(EventDataset originalDataset, EventDataset updatedDataset, SyncFlag syncFlag);
        /// <summary>
        ///     Update an event dataset.
        /// </summary>
        /// <param name="originalDataset">The dataset to use to compare changes against.</param>
        /// <param name="updatedDataset">The dataset to save changes for.</param>
        /// <param name="syncFlag">The flag to use when modifying the dataset.</param>
        /// <remarks>
        ///     This updates changes of an event dataset, measuring against an original dataset to determine changes.
        ///     This also checks that the original dataset is unchanged in the data store prior to making changes.
        /// </remarks>
        void UpdateIfUnchanged(EventDataset originalDataset, EventDataset updatedDataset, SyncFlag syncFlag);
        /// <summary>
        ///     Update an event dataset.
        /// </summary>
        /// <param name="eventDataset">The dataset to update.</param>
        /// <remarks>
        ///     This updates events in the dataset's list of events.
        /// </remarks>
        void UpdateEvents(EventDataset eventDataset);
        /// <summary>
        ///     Delete an event dataset.
        /// </summary>
        /// <param name="eventDataset">The dataset to delete.</param>
        /// <remarks>
        ///     This deletes the complete event dataset.
        /// </remarks>
        void Delete(EventDataset eventDataset);
    }
}
