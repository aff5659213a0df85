/*
 * Turns a string id attached to a Button into a beta-channel information callout. When the id
 * changes to a non-empty value on a desktop deployment, the callback builds a
 * BetaChannelInfoCalloutBehavior from fixed settings, shared strings and an application-level
 * template. It links the behavior's visibility to the window's view model when it can find one,
 * then adds the behavior to the button. The behavior's PopupId is the attached id.
 */
using System.Windows;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;
using MiraLor.Behaviors;
using MiraLor.ViewModels;
using QuareFen.Localization.Resources;
using QuareFen.Windows;
using QuareFen.Wpf.Controls.Behaviors;
using QuareFen.Wpf.Controls.Callouts;
using QuareFen.Wpf.Controls.Popups;

namespace MiraLor.Utils.AttachedBehaviors
{
    public class NotificationButtonAttachedProperties
    {
        private const string BetaChannelInfoCalloutUrl = "https://accounts.example?redirect=https%3A%2F%2Fsupport.example%2Fhc%2Fen-us%2Fcommunity%2Fposts%2F22097105091741-Join-Us-Today";

        public static string GetBetaChannelInfoCalloutId(DependencyObject obj)
        {
            return (string)obj.GetValue(BetaChannelInfoCalloutIdProperty);
        }

        public static void SetBetaChannelInfoCalloutId(DependencyObject obj, string value)
        {
            obj.SetValue(BetaChannelInfoCalloutIdProperty, value);
        }

        public static readonly DependencyProperty BetaChannelInfoCalloutIdProperty =
          DependencyProperty.RegisterAttached("BetaChannelInfoCalloutId", typeof(string), typeof(NotificationButtonAttachedProperties),
              new PropertyMetadata(string.Empty, OnBetaChannelInfoCalloutIdChanged));

        private static void OnBetaChannelInfoCalloutIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Nothing is created for non-Button targets or for null or empty ids, and the default
            // value is empty.
            if (d is System.Windows.Controls.Button item)
            {
                var popupId = e.NewValue as string;
                if (popupId != null && !string.IsNullOrEmpty(popupId))
                {

                    // we only show this on desktop builds
                    if (DeploymentTypeDetector.DeploymentType.IsDesktop())
                    {
                        // add the BetaChannelInfoCalloutBehavior
                        var calloutTemplate = Application.Current.FindResource("BetaChannelInfoCalloutDataTemplate") as DataTemplate;
                        // calloutTemplate comes from Application.Current.FindResource, which
                        // throws when the key is missing. A resource of another type reaches this
                        // point as a null template.
                        var betaCalloutBehavior = new BetaChannelInfoCalloutBehavior()
                        {
                            TargetMajorVersion = 8,
                            TargetMinorVersion = 81,
                            UseAbsolutePositioning = false,
                            PopupOpenClose = PopupOpenClose.OnLoadedToVisible,
                            AutoCenter = true,
                            DesiredPlacement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
                            Title = SharedStrings.BetaChannelCalloutTitle,
                            Text = SharedStrings.BetaChannelCalloutText,
                            HelpUrl = NotificationButtonAttachedProperties.BetaChannelInfoCalloutUrl,
                            Priority = PendingPopupPriority.High,
                            UseLegacyOppositePlacementOnly = true,
                            CalloutTemplate = calloutTemplate
                        };

                        // bind ShowBetaChannelInfoCalloutProperty to the DataContext
                        var window = System.Windows.Window.GetWindow(item);
                        // GetWindow returns null while the button is not yet inside a window, and
                        // the cast yields null for any other DataContext type. In either case the
                        // behavior is still added, just without the binding below.
                        var viewModel = window?.DataContext as OfficeWindowViewModel;
                        if (viewModel != null)
                        {
                            // Links the behavior's ShowBetaChannelInfoCallout to the view model's
                            // ShowBetaChannelNotification. The view model is set as an explicit
                            // Source, so the behavior needs no DataContext of its own.
                            Binding enableGridBinding = new Binding("ShowBetaChannelNotification");
                            enableGridBinding.Source = viewModel;
                            BindingOperations.SetBinding(betaCalloutBehavior, BetaChannelInfoCalloutBehavior.ShowBetaChannelInfoCalloutProperty, enableGridBinding);
                        }

                        betaCalloutBehavior.PopupId = popupId;

                        // Adding to the Interaction collection attaches the behavior to the
                        // button. Each change to another non-empty id adds one more behavior.
                        Interaction.GetBehaviors(item).Add(betaCalloutBehavior);
                    }
                }
            }
        }
    }
}
