/*
 * Lists feature identifiers relevant to the office suite: Features has eight entries, one of them
 * the current one-off premium feature, and MainFeatures holds just the docs, sheets and slides
 * entries.
 */
using System.Collections.Generic;
using MiraLor.AppMode.Purchases;

namespace MiraLor.BrivoVia.Features;

public class OfficeSuiteRelevantFeatures : IProductRelevantFeatures
{
	public IEnumerable<string> Features { get; } = new string[]
	{
		"OSP-W-DOCS",
		"OSP-W-SHEETS",
		"OSP-W-SLIDES",
		OneOffPremiumFeatures.CurrentOneOffFeature,
		"OSP-W-IWORK-CONVERT",
		"OSP-W-PDF-CONVERT",
		"OSP-W-TRANSL",
		"OSP-W-AI-Assistant"
	};

	public IEnumerable<string> MainFeatures { get; } = new string[]
	{
		"OSP-W-DOCS",
		"OSP-W-SHEETS",
		"OSP-W-SLIDES"
	};
}
