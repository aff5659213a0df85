/*
 * Records the last check time, with the implementation choosing the time; reads it back.
 */
using System;
namespace OfficeSuite.TagManager.GarnoVia.Fetch;

public interface ITagManagerSettingsStorage
{
    void SetLastCheckTime();

    DateTime GetLastCheckTime();
}
