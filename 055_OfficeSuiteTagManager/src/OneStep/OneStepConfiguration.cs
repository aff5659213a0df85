/*
 * Bundles an ordered list of InAppConfig options with one fallback option, and supplies two
 * ready-made sets: Default, with two tiers that carry upsell, intro and fallback in-app
 * identifiers, and DefaultUwp, with three plain options and InAppConfig.Empty as its fallback.
 */
using System.Collections.Generic;

namespace OfficeSuite.TagManager.OneStep;

public class OneStepConfiguration
{
    /// <summary>
    /// Both arguments are stored as given, with no null check or copy.
    /// </summary>
    public OneStepConfiguration(
        IEnumerable<InAppConfig> inAppsConfigs, InAppConfig fallbackInAppConfig)
    {
        InAppsConfigs = inAppsConfigs;
        FallbackInAppConfig = fallbackInAppConfig;
    }

    /// <summary>
    /// The top-level fallback uses the same in-app identifier as the first tier's FallbackInApp;
    /// only the second tier is highlighted, and neither tier is selected.
    /// </summary>
    public static OneStepConfiguration Default { get; } = new OneStepConfiguration(
        inAppsConfigs: new List<InAppConfig>
        {
            new InAppConfig("com.quarefen.office.windows.premium-no-pdf-extra.47.88.1y.intro.yearly", string.Empty, false, false, "Premium", false)
            {
                UpsellInApp = "com.quarefen.office.windows.premium-crossplatform.83.88.1y.intro.yearly",
                IntroInApps = new[] {
                    "com.quarefen.office.windows.premium-no-pdf-extra.47.88.2y.intro.yearly", "com.quarefen.office.windows.premium-no-pdf-extra.47.88.3y.intro.yearly" },
                FallbackInApp = "com.quarefen.office.windows.premium-crossplatform.83.58.7trial.yearly",
                FallbackDiscountCode = string.Empty
            },

            new InAppConfig("com.quarefen.office.windows.ultimate-windowsonly.107.88.1y.intro.yearly", string.Empty, false, true, "Ultimate", false)
            {
                UpsellInApp = "com.quarefen.office.windows.ultimate-crossplatform.179.88.1y.intro.yearly",
                IntroInApps = new[] {
                    "com.quarefen.office.windows.ultimate-windowsonly.107.88.2y.intro.yearly", "com.quarefen.office.windows.ultimate-windowsonly.107.88.3y.intro.yearly" },
                FallbackInApp = "com.quarefen.office.windows.ultimate-crossplatform.178.93.7trial.yearly",
                FallbackDiscountCode = string.Empty
            }
        },
        fallbackInAppConfig: new InAppConfig("com.quarefen.office.windows.premium-crossplatform.83.58.7trial.yearly", string.Empty));

    /// <summary>
    /// The Family entry is the only one both selected and highlighted; none of these entries sets
    /// UpsellInApp, IntroInApps or the fallback fields, so they keep the empty defaults from
    /// InAppConfig.
    /// </summary>
    public static OneStepConfiguration DefaultUwp { get; } = new OneStepConfiguration(
        inAppsConfigs: new List<InAppConfig>
        {
            new InAppConfig("com.quarefen.officesuite.windows.personal.onestep.2023.30d.yearly.trial", string.Empty, false, false, "Personal", false),
            new InAppConfig("com.quarefen.officesuite.windows.family.onestep.2023.30d.yearly.trial", string.Empty, true, true, "Family", false),
            new InAppConfig("com.quarefen.windows.universal.one-off-perpetual.99.99.notrial.oneoff", string.Empty, false, false, "HomeAndBusiness", false)
        },
        fallbackInAppConfig: InAppConfig.Empty);

    /// <summary>
    /// Exposed as IEnumerable over the list passed in, so readers see entries in the order the list
    /// was built.
    /// </summary>
    public IEnumerable<InAppConfig> InAppsConfigs { get; }
    public InAppConfig FallbackInAppConfig { get; }
}
