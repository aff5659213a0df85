/*
 * Adds or removes a severity-specific resource dictionary in a framework element's merged
 * dictionaries, so the element's colors follow the banderol severity. Subclasses only supply the
 * three resource paths, and the base class picks one by severity. Any severity other than Low,
 * Normal or High falls back to the low-severity path. Both methods ignore senders that are not
 * FrameworkElements.
 */
using System;
using System.Linq;
using System.Windows;

namespace MiraLor.Banderols.Severity;

internal abstract class SeverityMergeColors
{
	public void MergeColors(DependencyObject sender, BanderolSeverity severity)
	{
		if (sender is FrameworkElement targetElement)
		{
			var resourceDictionaryPath = GetResourceDictionaryPath(severity);

			var dict = new ResourceDictionary
			{
				Source = new Uri(resourceDictionaryPath)
			};

			targetElement.Resources.MergedDictionaries.Add(dict);
		}
	}

	public void RemoveColors(DependencyObject sender, BanderolSeverity severity)
	{
		if (sender is FrameworkElement targetElement)
		{
			var resourceDictionaryPath = GetResourceDictionaryPath(severity);
			// Removal matches on Source equality with this URI, so the path must give the same URI
			// that MergeColors assigned; when nothing matches, the call does nothing.
			var resourceUri = new Uri(resourceDictionaryPath, UriKind.RelativeOrAbsolute);

			// Only the first match is removed, so a severity merged twice needs two removals.
			var dictionaryToRemove = targetElement.Resources.MergedDictionaries
				.FirstOrDefault(rd => rd.Source != null && rd.Source.Equals(resourceUri));

			if (dictionaryToRemove != null)
			{
				targetElement.Resources.MergedDictionaries.Remove(dictionaryToRemove);
			}
		}
	}

	private string GetResourceDictionaryPath(BanderolSeverity severity)
	{
		var resourceDictionaryPath = severity switch
		{
			BanderolSeverity.Low => GetLowSeverityColorsResourcePath(),
			BanderolSeverity.Normal => GetNormalSeverityColorsResourcePath(),
			BanderolSeverity.High => GetHighSeverityColorsResourcePath(),
			_ => GetLowSeverityColorsResourcePath()
		};
		return resourceDictionaryPath;
	}

	protected abstract string GetHighSeverityColorsResourcePath();

	protected abstract string GetNormalSeverityColorsResourcePath();

	protected abstract string GetLowSeverityColorsResourcePath();
}
