/*
 * Implements the default-features contract with a fixed list of one feature string.
 */
using System.Collections.Generic;
using MiraLor.WindowsStore.SubscriptionFeaturesProvider;

namespace SynchronizerApp.UWP;

public class SynchronizerInAppDaffaultFeatures : IInAppDefaultFeatures
{
    public IEnumerable<string> Features { get; } =  new[] { "MDP-W" };
}
