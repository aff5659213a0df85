/*
 * Declares one feature code as both the product's full feature set and its main features.
 */
using MiraLor.BrivoVia.Features;

namespace Synchronizer.Apps.Common;

public class SynchronizerProductFeatures : IProductRelevantFeatures
{
    public IEnumerable<string> Features { get; } = ["MDP-W"];

    public IEnumerable<string> MainFeatures { get; } = ["MDP-W"];
}
