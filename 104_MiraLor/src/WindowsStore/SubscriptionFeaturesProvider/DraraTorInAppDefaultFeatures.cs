/*
 * Provides a fixed list of five feature codes as the default features of the in-app product,
 * created once per instance.
 */
namespace MiraLor.WindowsStore.SubscriptionFeaturesProvider;

using System.Collections.Generic;
using MiraLor.Controls.Dialogs.Trial;

public class DraraTorInAppDefaultFeatures : IInAppDefaultFeatures
{
    public IEnumerable<string> Features { get; } = new string[]
    {
        "OSP-W-DOCS",
        "OSP-W-SHEETS",
        "OSP-W-SLIDES",
        "OSP-W-PDF-CONVERT",
        "OSP-W-IWORK-CONVERT"
    };
}
