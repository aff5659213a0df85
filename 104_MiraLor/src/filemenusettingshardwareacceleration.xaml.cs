/*
 * Settings panel for hardware acceleration. A button click opens a popup to the right of the
 * button that closes when the user clicks outside it. The popup shows localized tooltip text
 * followed by a learn-more hyperlink. Clicking the link passes its absolute URI to
 * UriUtils.OpenSafe, and any failure there is ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using MiraLor.Utils;

namespace MiraLor;

/// <summary>
/// Interaction logic for FileMenuSettingsHardwareAcceleration.xaml
/// </summary>
public partial class FileMenuSettingsHardwareAcceleration : UserControl
{
    public FileMenuSettingsHardwareAcceleration()
    {
        InitializeComponent();
    }
    
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // A new popup is built on every click, and no reference to it is kept.
        var popup = new System.Windows.Controls.Primitives.Popup();
        popup.PlacementTarget = sender as Button;
        popup.Placement = PlacementMode.Right;
        popup.IsOpen = true;
        // With StaysOpen false, WPF closes the popup when the user clicks outside it.
        popup.StaysOpen = false;

        popup.Child = CreateTooltipContent();
    }

    private void Hl_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // This handler is attached to the hyperlink in CreateTooltipContent; any exception
            // thrown while opening the link is swallowed.
            UriUtils.OpenSafe((sender as Hyperlink).NavigateUri.AbsoluteUri, null);
        }
        catch
        {
            // ignored
        }
    }

    private UIElement CreateTooltipContent()
    {
        // Create the content for the tooltip
        var tooltipBorder = new Border
        {
            Style = Resources["ToolTipStyle"] as Style
        };
        
        // The trailing space keeps the tooltip sentence apart from the hyperlink text appended
        // below.
        var textBlock = new TextBlock
        {
            Text = QuareFen.Localization.Resources.SharedStrings.EnableGraphicHardwareAccelerationTooltip + " ",
        };

        var hl = new Hyperlink() 
        { 
            NavigateUri = new Uri("https://support.example/hc/articles/hardware-acceleration")
        };

        hl.Click += Hl_Click;

        hl.Inlines.Add(QuareFen.Localization.Resources.SharedStrings.EnableGraphicHardwareAccelerationTooltipLearnMore);
        // This style comes from application-wide resources, while the border style comes from this
        // control's own Resources.
        hl.Style = Application.Current.Resources["InlineHyperlinkStyle"] as Style;

        textBlock.Inlines.Add(hl);
        // Wrapping lets the sentence and link fit the popup's width.
        textBlock.TextWrapping = TextWrapping.Wrap;
    
        tooltipBorder.Child = textBlock;
    
        return tooltipBorder;

    }
}
