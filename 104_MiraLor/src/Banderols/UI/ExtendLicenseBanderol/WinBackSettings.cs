/*
 * Keeps win-back display counters, per day and per rule period, in a shared settings store. The
 * period lives in a string setting as JSON, so GetPeriod decodes it and SaveDisplayData encodes it
 * again after changing the counts. SaveDisplayData and AllowApplyingRules read and write inside
 * one atomic repository call, while ClearDisplayData only writes, so it resets every field.
 */
using CommonServiceLocator;
using MiraLor.Settings;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.WinBack;

namespace MiraLor.Banderols.UI.ExtendLicenseBanderol;

public class WinBackSettings
{
    public WinBackSettings()
        : this(ServiceLocator.Current.GetInstance<ISharedSettingsRepository>())
    {
    }

    public WinBackSettings(ISharedSettingsRepository sharedSettingsRepository)
    {
        this.sharedSettingsRepository = sharedSettingsRepository;
    }

    public IWinBackSettings Settings => sharedSettingsRepository.Read<IWinBackSettings>();

    public static Period GetPeriod(IWinBackSettings settings)
    {
        // A null or empty stored string gives a new default Period and is never passed to the
        // deserializer.
        if (string.IsNullOrEmpty(settings.Period))
        {
            return new Period();
        }

        return QuareFen.Serialization.ObjectSerializer.DeserializeFromJson(settings.Period, MiraLor.Serialization.JsonSourceGenerationContext.Default.Period);
    }

    public void SaveDisplayData(int displayDay, DisplayRulePeriod rulePeriod, long expirationTime)
    {
        sharedSettingsRepository.ReadWriteAtomic((IWinBackSettings settings) =>
        {
            Period period = GetPeriod(settings);

            // A rule range that differs from the stored one restarts the count. For example, a
            // stored range of 1..3 and a rule range of 2..5 become 2..5 with DisplayCount 0, and
            // the increment below then sets the count to 1.
            if (!rulePeriod.AreEqual(period))
            {
                period.Min = rulePeriod.Min;
                period.Max = rulePeriod.Max;
           
                period.DisplayCount = 0;
            }

            // A new day number restarts the per-day counter, which the increment below then sets
            // to 1.
            if (settings.DisplayDay != displayDay)
            {
                settings.DisplayDay = displayDay;
                settings.DisplayCountPerDay = 0;
            }

            period.DisplayCount++;
            // Changes to the Period object persist only once it is serialized back into the string
            // setting.
            settings.Period = QuareFen.Serialization.ObjectSerializer.SerializeToJson(period, MiraLor.Serialization.JsonSourceGenerationContext.Default.Period);
            settings.DisplayCountPerDay++;
            settings.ExpirationTime = expirationTime;
        });
    }

    public void ClearDisplayData()
    {
        // This is a plain write, not a read-modify-write, because it overwrites every field.
        sharedSettingsRepository.Write((IWinBackSettings settings) =>
        {
            settings.DisplayDay = 0;
            settings.DisplayCountPerDay = 0;
            settings.ExpirationTime = 0;
            settings.ShouldApplyRules = false;
            settings.Period = null;
        });
    }

    public void AllowApplyingRules(long expirationTime)
    {
        sharedSettingsRepository.ReadWriteAtomic((IWinBackSettings settings) =>
        {
            // Only the first call after the flag is cleared sets the expiration; later calls leave
            // it as it is.
            if (!settings.ShouldApplyRules)
            {
                settings.ShouldApplyRules = true;
                settings.ExpirationTime = expirationTime;
            }
        });
    }

    private readonly ISharedSettingsRepository sharedSettingsRepository;
}
