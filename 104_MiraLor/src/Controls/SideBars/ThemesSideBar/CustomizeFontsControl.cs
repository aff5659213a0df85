/*
 * Previews theme fonts in the installed languages of the selected script type. Setting
 * FontScriptsSource rebuilds the private SupportedScripts list. Setting SelectedFontScript swaps
 * previewLanguages to that script's installed languages, enables the arrows only when there is
 * more than one language, and picks a starting language. The arrow buttons step
 * currentInputLanguageIndex with wraparound, and every move reloads the heading and body text from
 * the resource provider in that culture. Text only appears once OnApplyTemplate has found the
 * template parts, because SetPreviewStrings returns early while the text blocks are unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Core.Contracts.Interfaces;
using NativeWrappers.Helpers;
using Globalization = System.Globalization;
using WinForms = System.Windows.Forms;

namespace MiraLor.Controls.SideBars.ThemesSideBar;

[TemplatePart(Name = "PART_LeftArrowButton", Type = typeof(Button))]
[TemplatePart(Name = "PART_RightArrowButton", Type = typeof(Button))]
[TemplatePart(Name = "PART_PreviewHeaderTextBlock", Type = typeof(TextBlock))]
[TemplatePart(Name = "PART_PreviewBodyTextBlock", Type = typeof(TextBlock))]
public class CustomizeFontsControl : ContentControl
{
	/// <summary>
	/// A new value calls OnSourceChanged, which rebuilds SupportedScripts from it.
	/// </summary>
	public static readonly DependencyProperty FontScriptsSourceProperty = DependencyProperty.Register("FontScriptsSource", typeof(IEnumerable<FontScriptViewModel>), typeof(CustomizeFontsControl), new FrameworkPropertyMetadata(null, OnSourceChanged));

	/// <summary>
	/// A new value calls SetPreview, which replaces the language list, button state and preview
	/// index.
	/// </summary>
	public static readonly DependencyProperty SelectedFontScriptProperty = DependencyProperty.Register("SelectedFontScript", typeof(FontScriptViewModel), typeof(CustomizeFontsControl), new FrameworkPropertyMetadata(null, OnSelectedFontScriptChanged));

	/// <summary>
	/// Registered read-only, so writing it needs this key, which the private SupportedScripts
	/// setter uses.
	/// </summary>
	private static readonly DependencyPropertyKey SupportedScriptsPropertyKey = DependencyProperty.RegisterReadOnly("SupportedScripts", typeof(IEnumerable<FontScriptViewModel>), typeof(CustomizeFontsControl), new PropertyMetadata((PropertyChangedCallback)null));

	private static readonly DependencyProperty SupportedScriptsProperty = CustomizeFontsControl.SupportedScriptsPropertyKey.DependencyProperty;

	/// <summary>
	/// Static, so every instance shares it, and each constructor overwrites it with the current
	/// answer from LanguageUtils.
	/// </summary>
	private static bool isAnyEastAsianLanguageInstalled;

	private static bool isAnyComplexLanguageInstalled;

	private Button leftArrowButton;

	private Button rightArrowButton;

	private TextBlock previewHeaderTextBlock;

	private TextBlock previewBodyTextBlock;

	/// <summary>
	/// Position in previewLanguages of the culture being previewed; the arrow handlers wrap it to
	/// stay within 0 to Length - 1.
	/// </summary>
	private int currentInputLanguageIndex;

	private ComboBox scriptCombo;

	private LanguageUtils languageUtils;

	/// <summary>
	/// Starts as the installed Latin languages and is replaced by SetPreviewLanguages whenever a
	/// script is selected.
	/// </summary>
	private Globalization.CultureInfo[] previewLanguages;

	public IEnumerable<FontScriptViewModel> FontScriptsSource
	{
		get
		{
			return (IEnumerable<FontScriptViewModel>)GetValue(CustomizeFontsControl.FontScriptsSourceProperty);
		}
		set
		{
			SetValue(CustomizeFontsControl.FontScriptsSourceProperty, value);
		}
	}

	public FontScriptViewModel SelectedFontScript
	{
		get
		{
			return (FontScriptViewModel)GetValue(CustomizeFontsControl.SelectedFontScriptProperty);
		}
		set
		{
			SetValue(CustomizeFontsControl.SelectedFontScriptProperty, value);
		}
	}

	private IEnumerable<FontScriptViewModel> SupportedScripts
	{
		get
		{
			return (IEnumerable<FontScriptViewModel>)GetValue(CustomizeFontsControl.SupportedScriptsProperty);
		}
		set
		{
			SetValue(CustomizeFontsControl.SupportedScriptsPropertyKey, value);
		}
	}

	public CustomizeFontsControl()
	{
		base.DefaultStyleKey = "CustomizeFontsControl";
		this.languageUtils = new LanguageUtils();
		this.previewLanguages = this.languageUtils.LatinInstalledLanguages.ToArray();
		// These flags decide whether the East Asian and complex scripts are offered, both in
		// SetSupportedScripts and in OnApplyTemplate.
		CustomizeFontsControl.isAnyEastAsianLanguageInstalled = this.languageUtils.EastAsianInstalledLanguages.Any();
		CustomizeFontsControl.isAnyComplexLanguageInstalled = this.languageUtils.ComplexInstalledLanguages.Any();
	}

	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();
		// With neither kind of language installed, SetSupportedScripts can only offer Latin, so
		// the script picker is hidden.
		if (!CustomizeFontsControl.isAnyEastAsianLanguageInstalled && !CustomizeFontsControl.isAnyComplexLanguageInstalled)
		{
			this.scriptCombo = (ComboBox)this.GetTemplateChild("ScriptComboBox");
			this.scriptCombo.Visibility = Visibility.Collapsed;
		}
		// A missing required part throws here, so later clicks and preview updates never meet a
		// null button or text block.
		this.leftArrowButton = (Button)this.GetTemplateChild("PART_LeftArrowButton");
		if (this.leftArrowButton == null)
		{
			throw new NullReferenceException("PART_LeftArrowButton not found.");
		}
		this.rightArrowButton = (Button)this.GetTemplateChild("PART_RightArrowButton");
		if (this.rightArrowButton == null)
		{
			throw new NullReferenceException("PART_RightArrowButton not found.");
		}
		this.previewHeaderTextBlock = (TextBlock)this.GetTemplateChild("PART_PreviewHeaderTextBlock");
		if (this.previewHeaderTextBlock == null)
		{
			throw new NullReferenceException("PART_PreviewHeaderTextBlock not found.");
		}
		this.previewBodyTextBlock = (TextBlock)this.GetTemplateChild("PART_PreviewBodyTextBlock");
		if (this.previewBodyTextBlock == null)
		{
			throw new NullReferenceException("PART_PreviewBodyTextBlock not found.");
		}
		this.leftArrowButton.Click += LeftArrowButton_Click;
		this.rightArrowButton.Click += RightArrowButton_Click;
		// Applied again here because SelectedFontScript may have been set before the template
		// existed, when SetPreviewBrowse skipped the buttons and the preview text was not written.
		this.SetPreviewLanguages(this.SelectedFontScript);
		this.SetPreviewBrowse();
		// The first preview follows the active keyboard input language when it is in the list,
		// otherwise the first language of the list.
		WinForms.InputLanguage inputLanguage = WinForms.InputLanguage.CurrentInputLanguage;
		// IndexOf compares by CultureInfo equality; for example, input en-US in [de-DE, en-US]
		// gives 1, and a culture not in the list gives -1, which the next line clamps to 0.
		int languageIndex = Array.IndexOf(this.previewLanguages, inputLanguage.Culture);
		this.currentInputLanguageIndex = Math.Max(languageIndex, 0);
		// If the input culture is absent and the list is empty, the input culture's own name is
		// still used for the preview.
		this.HandleLanguageChange((languageIndex < 0 && this.previewLanguages.Length > 0) ? this.previewLanguages[0].Name : inputLanguage.Culture.Name);
	}

	private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((CustomizeFontsControl)d).SetSupportedScripts();
	}

	private static void OnSelectedFontScriptChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((CustomizeFontsControl)d).SetPreview(e);
	}

	private void SetPreview(DependencyPropertyChangedEventArgs e)
	{
		// A null new value leaves the previous language list in place.
		this.SetPreviewLanguages(e.NewValue as FontScriptViewModel);
		this.SetPreviewBrowse();
		Globalization.CultureInfo culture = WinForms.InputLanguage.CurrentInputLanguage.Culture;
		// Found cultures keep the preview on the user's keyboard language; otherwise the index
		// resets to the first list entry.
		if (((ReadOnlySpan<Globalization.CultureInfo>)this.previewLanguages).Contains(culture))
		{
			this.currentInputLanguageIndex = this.previewLanguages.ToList().IndexOf(culture);
			this.HandleLanguageChange(culture.Name);
		}
		else
		{
			this.currentInputLanguageIndex = 0;
			// ElementAt(0) expects the list to hold at least one language here.
			Globalization.CultureInfo culture2 = ((IEnumerable<Globalization.CultureInfo>)this.previewLanguages).ElementAt(0);
			this.HandleLanguageChange(culture2.Name);
		}
	}

	private void SetPreviewLanguages(FontScriptViewModel selectedScript)
	{
		if (selectedScript != null)
		{
			// Any type other than East Asian or complex, including Latin, previews in the Latin
			// languages.
			switch (selectedScript.ScriptType)
			{
			case FontScriptType.EastAsian:
				this.previewLanguages = this.languageUtils.EastAsianInstalledLanguages.ToArray();
				break;
			case FontScriptType.Complex:
				this.previewLanguages = this.languageUtils.ComplexInstalledLanguages.ToArray();
				break;
			default:
				this.previewLanguages = this.languageUtils.LatinInstalledLanguages.ToArray();
				break;
			}
		}
	}

	private void SetPreviewBrowse()
	{
		// Before the template is applied the buttons are null and nothing changes; OnApplyTemplate
		// calls this again afterwards.
		Button button = this.leftArrowButton;
		if (button != null)
		{
			button = this.rightArrowButton;
			if (button != null)
			{
				// With one language or none there is nothing to browse, so both arrows are
				// disabled.
				if (this.previewLanguages.Count() > 1)
				{
					((UIElement)this.leftArrowButton).IsEnabled = true;
					((UIElement)this.rightArrowButton).IsEnabled = true;
				}
				else
				{
					((UIElement)this.leftArrowButton).IsEnabled = false;
					((UIElement)this.rightArrowButton).IsEnabled = false;
				}
			}
		}
	}

	private void SetSupportedScripts()
	{
		// A null or empty source leaves SupportedScripts as it was.
		if (this.FontScriptsSource != null && this.FontScriptsSource.Any())
		{
			// Latin always comes first, and First expects the source to hold a Latin entry;
			// SingleOrDefault below expects at most one entry of each other type.
			this.SupportedScripts = new List<FontScriptViewModel>
			{
				this.FontScriptsSource.Where((FontScriptViewModel s) => s.ScriptType == FontScriptType.Latin).First()
			};
			FontScriptViewModel fontScriptViewModel = this.FontScriptsSource.SingleOrDefault((FontScriptViewModel s) => s.ScriptType == FontScriptType.EastAsian);
			FontScriptViewModel fontScriptViewModel2 = this.FontScriptsSource.SingleOrDefault((FontScriptViewModel s) => s.ScriptType == FontScriptType.Complex);
			if (CustomizeFontsControl.isAnyEastAsianLanguageInstalled && fontScriptViewModel != null)
			{
				// Append yields a new sequence, so the order stays Latin, East Asian, complex.
				this.SupportedScripts = this.SupportedScripts.Append(fontScriptViewModel);
			}
			if (CustomizeFontsControl.isAnyComplexLanguageInstalled && fontScriptViewModel2 != null)
			{
				this.SupportedScripts = this.SupportedScripts.Append(fontScriptViewModel2);
			}
		}
	}

	private void LeftArrowButton_Click(object sender, RoutedEventArgs e)
	{
		this.SetPreviousLanguageIndex(this.previewLanguages);
		Globalization.CultureInfo cultureInfo = ((IEnumerable<Globalization.CultureInfo>)this.previewLanguages).ElementAt(this.currentInputLanguageIndex);
		this.HandleLanguageChange(cultureInfo.Name);
	}

	private void RightArrowButton_Click(object sender, RoutedEventArgs e)
	{
		this.SetNextLanguageIndex(this.previewLanguages);
		Globalization.CultureInfo cultureInfo = ((IEnumerable<Globalization.CultureInfo>)this.previewLanguages).ElementAt(this.currentInputLanguageIndex);
		this.HandleLanguageChange(cultureInfo.Name);
	}

	private void HandleLanguageChange(string cultureName)
	{
		this.SetPreviewStrings(cultureName);
	}

	/// <summary>
	/// Wraps at the start; with 3 languages, index 0 becomes 2.
	/// </summary>
	private void SetPreviousLanguageIndex(IEnumerable<Globalization.CultureInfo> previewLanguages)
	{
		if (this.currentInputLanguageIndex == 0)
		{
			this.currentInputLanguageIndex = previewLanguages.Count() - 1;
		}
		else
		{
			this.currentInputLanguageIndex--;
		}
	}

	/// <summary>
	/// Wraps at the end; with 3 languages, index 2 becomes 0.
	/// </summary>
	private void SetNextLanguageIndex(IEnumerable<Globalization.CultureInfo> previewLanguages)
	{
		if (this.currentInputLanguageIndex == previewLanguages.Count() - 1)
		{
			this.currentInputLanguageIndex = 0;
		}
		else
		{
			this.currentInputLanguageIndex++;
		}
	}

	private void SetPreviewStrings(string cultureName)
	{
		// Stays null when the name cannot form a culture, which leads to the "No Preview" texts
		// below.
		Globalization.CultureInfo cultureInfo = null;
		try
		{
			cultureInfo = new Globalization.CultureInfo(cultureName);
		}
		catch (Exception)
		{
		}
		// The provider is looked up from the service locator on every call.
		IAppResourcesProvider appResourcesProvider = global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IAppResourcesProvider>();
		if (this.previewHeaderTextBlock == null || this.previewBodyTextBlock == null)
		{
			return;
		}
		if (cultureInfo != null)
		{
			string @string = appResourcesProvider.GetString("HeadingText", cultureInfo);
			string string2 = appResourcesProvider.GetString("BodyText", cultureInfo);
			// Both strings must resolve; otherwise a fixed placeholder pair is shown so the header
			// and body never mix languages.
			if (@string != null && string2 != null)
			{
				this.previewHeaderTextBlock.Text = @string;
				this.previewBodyTextBlock.Text = string2;
			}
			else
			{
				this.previewHeaderTextBlock.Text = "Heading";
				this.previewBodyTextBlock.Text = "Body text body text body text. Body text body text";
			}
		}
		else
		{
			this.previewHeaderTextBlock.Text = "No Preview";
			this.previewBodyTextBlock.Text = "No Preview";
		}
	}
}
