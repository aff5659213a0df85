/*
 * Attached property that recolors an element for a win-back severity whenever the value changes to
 * a non-null severity. In the PDF editor product, it merges a severity-specific color dictionary
 * from the themes assembly into the element's resources. Otherwise, it sets one of three shared
 * theme-change handlers on the element through ThemesManager. Changing the value back to null does
 * nothing.
 */
using QuareFen.Wpf.Controls.Themes;
using QuareFen.Wpf.Themes;
using MiraLor.Utils.Products;
using OfficeSuite.TagManager.WinBack;
using System;
using System.Windows;

namespace MiraLor.Banderols.UI.ExtendLicenseBanderol;

public static class MergeColorsBehavior
{
	/// <summary>
	/// Each handler is created once and shared by every element, which lets SeverityChanged compare
	/// handlers by reference.
	/// </summary>
	private static readonly IThemeChangeHandler LowSeverityHandler = new ExtendLicenseLowSeverityBanderolThemeChangeHandler();
	private static readonly IThemeChangeHandler NormalSeverityHandler = new ExtendLicenseNormalSeverityBanderolThemeChangeHandler();
	private static readonly IThemeChangeHandler HighSeverityHandler = new ExtendLicenseHighSeverityBanderolThemeChangeHandler();

	public static readonly DependencyProperty SeverityProperty = DependencyProperty.RegisterAttached(
		"Severity",
		typeof(WinBackSeverity?),
		typeof(MergeColorsBehavior),
		new PropertyMetadata(null, SeverityChanged));

	public static WinBackSeverity? GetSeverity(DependencyObject obj)
	{
		return (WinBackSeverity?)obj.GetValue(SeverityProperty);
	}

	/// <summary>
	/// The setter takes a non-nullable severity, so calls through it can set a value but not clear
	/// it.
	/// </summary>
	public static void SetSeverity(DependencyObject obj, WinBackSeverity value)
	{
		obj.SetValue(SeverityProperty, value);
	}

	private static Uri GetPdfEditorColorsUri(WinBackSeverity severity)
	{
		return severity switch
		{
			WinBackSeverity.Low => new Uri("pack://application:,,,/QuareFen.Themes;component/Default/GalleTraWinbackLowSeverityColors.xaml"),
			WinBackSeverity.Normal => new Uri("pack://application:,,,/QuareFen.Themes;component/Default/GalleTraWinbackNormalSeverityColors.xaml"),
			WinBackSeverity.High => new Uri("pack://application:,,,/QuareFen.Themes;component/Default/GalleTraWinbackHighSeverityColors.xaml"),
			_ => null
		};
	}

	private static void SeverityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		if (e.NewValue is WinBackSeverity winbackSeverity)
		{
			var targetElement = sender as FrameworkElement;

			if (ProductIdentifier.IsPdfEditor)
			{
				var pdfEditorUri = GetPdfEditorColorsUri(winbackSeverity);

				var dict = new ResourceDictionary
				{
					Source = pdfEditorUri
				};

				// WPF gives later merged dictionaries precedence, so after several severity
				// changes the most recently added colors win.
				targetElement.Resources.MergedDictionaries.Add(dict);
			}
			else
			{
				var currentValue = (IThemeChangeHandler)targetElement.GetValue(ThemesManager.ApplicationThemeChangeHandlerProperty);
				var themeHandler = GetThemeChangeHandler(winbackSeverity);

				// Skips the assignment when the same shared handler is already applied, which
				// avoids a redundant property change.
				if (!ReferenceEquals(currentValue, themeHandler))
				{
					targetElement.SetValue(ThemesManager.ApplicationThemeChangeHandlerProperty, themeHandler);
				}
			}
		}
	}

	private static IThemeChangeHandler GetThemeChangeHandler(WinBackSeverity severity)
	{
		return severity switch
		{
			WinBackSeverity.Low => LowSeverityHandler,
			WinBackSeverity.Normal => NormalSeverityHandler,
			WinBackSeverity.High => HighSeverityHandler,
			_ => null
		};
	}
}
