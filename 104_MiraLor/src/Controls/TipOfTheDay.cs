/*
 * ContentControl that carries the data for a tip card as dependency properties: title,
 * description, feature message, a premium-tag flag, a background image and a title image. It holds
 * no logic. Values are set or bound from outside and can be read by its template through the CLR
 * wrappers below, which only forward to GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MiraLor.Controls;

public class TipOfTheDay : ContentControl
{
    /// <summary>
    /// Title and Description default to placeholder text, so an unbound card still shows something
    /// instead of null.
    /// </summary>
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(string), typeof(TipOfTheDay), new PropertyMetadata("Default tip title"));

    public static readonly DependencyProperty DescriptionProperty =
        DependencyProperty.Register("Description", typeof(string), typeof(TipOfTheDay), new PropertyMetadata("Default tip description"));

    /// <summary>
    /// FeatureMessage defaults to an empty string rather than null, so bindings on it never receive
    /// null unless it is set to null.
    /// </summary>
    public static readonly DependencyProperty FeatureMessageProperty =
        DependencyProperty.Register("FeatureMessage", typeof(string), typeof(TipOfTheDay), new PropertyMetadata(string.Empty));

    /// <summary>
    /// The flag stays false unless set.
    /// </summary>
    public static readonly DependencyProperty ShowPremiumFeatureTagProperty =
        DependencyProperty.Register("ShowPremiumFeatureTag", typeof(bool), typeof(TipOfTheDay), new PropertyMetadata(false));

    /// <summary>
    /// BackgroundImage and TitleImage have no default metadata, so both read as null until set.
    /// </summary>
    public static readonly DependencyProperty BackgroundImageProperty =
        DependencyProperty.Register("BackgroundImage", typeof(ImageSource), typeof(TipOfTheDay));

    /// <summary>
    /// TitleImage is typed as a string, unlike BackgroundImage, which is an ImageSource.
    /// </summary>
    public static readonly DependencyProperty TitleImageProperty =
        DependencyProperty.Register("TitleImage", typeof(string), typeof(TipOfTheDay));

    public bool ShowPremiumFeatureTag
    {
        get => (bool)GetValue(ShowPremiumFeatureTagProperty);
        set => SetValue(ShowPremiumFeatureTagProperty, value);
    }

    public string FeatureMessage
    {
        get => (string)GetValue(FeatureMessageProperty);
        set => SetValue(FeatureMessageProperty, value);
    }

    public string TitleImage
    {
        get => (string)GetValue(TitleImageProperty);
        set => SetValue(TitleImageProperty, value);
    }

    public ImageSource BackgroundImage
    {
        get => (ImageSource)GetValue(BackgroundImageProperty);
        set => SetValue(BackgroundImageProperty, value);
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string Description
    {
        get => (string)GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }
}
