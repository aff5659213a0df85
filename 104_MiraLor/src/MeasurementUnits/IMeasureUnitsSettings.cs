/*
 * Persisted measurement unit preference: a nullable UnitType together with a unit name string.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.MeasurementUnits
{
    [GenerateSettingsRepositoryExtensionMethods("IMeasureUnitsSettings")]
    internal interface IMeasureUnitsSettings : ISettings
    {
        UnitType? UnitType { get; set; }
        string UnitName { get; set; }
    }
}
