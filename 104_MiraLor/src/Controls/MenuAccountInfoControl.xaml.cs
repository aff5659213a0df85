/*
 * Code-behind for an account info control that exposes a notification flag and a TriggeredBySource
 * value from the analytics namespace for its XAML to bind; construction only runs
 * InitializeComponent.
 */
using QuareFen.Wpf.Controls;
using MiraLor.Utils.Analytics;
using System.Windows;
using System.Windows.Controls;

#nullable disable
namespace MiraLor.Controls;

public partial class MenuAccountInfoControl : AutomatableContentControl
{
    /// <summary>
    /// A plain CLR property rather than a dependency property, so it cannot be a binding target and
    /// raises no change notification.
    /// </summary>
    public string NotificationId { get; set; }

    public static readonly DependencyProperty ShowNotificationProperty = DependencyProperty.Register(
        nameof (ShowNotification),
        typeof (bool),
        typeof (MenuAccountInfoControl),
        new PropertyMetadata(false));

    public bool ShowNotification
    {
        get => (bool) this.GetValue(MenuAccountInfoControl.ShowNotificationProperty);
        set => this.SetValue(MenuAccountInfoControl.ShowNotificationProperty, value);
    }

    /// <summary>
    /// Unless set, the source reported is TopBarPremiumButton, so any other entry point must set
    /// its own value.
    /// </summary>
    public static readonly DependencyProperty TriggeredBySourceProperty = DependencyProperty.Register(
        nameof (TriggeredBySource),
        typeof (TriggeredBySource),
        typeof (MenuAccountInfoControl),
        new PropertyMetadata(TriggeredBySource.TopBarPremiumButton));

    public TriggeredBySource TriggeredBySource
    {
        get
        {
            return (TriggeredBySource) this.GetValue(MenuAccountInfoControl.TriggeredBySourceProperty);
        }
        set
        {
            this.SetValue(MenuAccountInfoControl.TriggeredBySourceProperty, value);
        }
    }

    public MenuAccountInfoControl() => this.InitializeComponent();
}
