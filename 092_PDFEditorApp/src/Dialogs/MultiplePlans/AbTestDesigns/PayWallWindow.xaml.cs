/*
 * Holds fixed look settings for one paywall design: the constructor sets collapsed logo text, a
 * light background brush parsed from a hex string and a DPI-aware close image, and every property
 * is read-only.
 */
using System.Windows;
using System.Windows.Media;
using MiraLor;

namespace PDFEditorApp.Dialogs.MultiplePlans.AbTestDesigns;

public class PaywallDesignParameters
{
    public PaywallDesignParameters()
    {
        LogoTextVisibility = Visibility.Collapsed;
        BackgroundColor = (Brush)new BrushConverter().ConvertFrom("#F4FAFF");
        CloseButtonImage = DpiAwareImageTools.LoadImage("CloseBlack", "png");
    }

    public Visibility LogoTextVisibility { get; }
    public Brush BackgroundColor { get; }
    public ImageSource BackgroundImage { get; }
    public ImageSource CloseButtonImage { get; }
}
