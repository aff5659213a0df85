/*
 * Defines an attached bool property that, when set to true on a FrameworkElement, registers that
 * element with a Timeline found through FindParent. Registration happens at once if the element is
 * already initialized, and otherwise on its Initialized event; other DependencyObjects are
 * ignored.
 */
using System;
using System.Windows;

namespace OfficeSuite.Calendar.Controls.Timeline
{
    /// <summary>
    /// Simple utility class there to facilitate registration of controls on the Timeline via attached dependency property
    /// 
    /// Usage:
    /// 
    /// <![CDATA[
    /// <Timeline x:Name="timeline">
    ///    <CalendarControl:DayIndicator Controls:RegisterOnTimelineControl.IsEnabled="True"/>
    /// </Timeline>
    /// ]]>
    /// </summary>
    public class RegisterOnTimelineControl
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(RegisterOnTimelineControl),
                new PropertyMetadata(false, OnIsEnabledPropertyChange));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        private static void OnIsEnabledPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fe = d as FrameworkElement;
            if (fe != null)
            {
                if ((bool)e.NewValue)
                {
                    // Initialized is raised only once per element, so an element that is already
                    // initialized is registered directly instead of waiting for the event.
                    if (fe.IsInitialized)
                    {
                        FrameworkElement_Initialized(fe, EventArgs.Empty);
                    }
                    else
                    {
                        fe.Initialized += FrameworkElement_Initialized;
                    }
                }
                else
                {
                    // Setting the property to false only detaches a pending Initialized handler;
                    // an element that is already registered stays registered.
                    fe.Initialized -= FrameworkElement_Initialized;
                }
            }
        }

        private static void FrameworkElement_Initialized(object sender, EventArgs e)
        {
            var dependencyObject = (DependencyObject)sender;
            var timelineControl = dependencyObject.FindParent<Timeline>(false);

            // When FindParent returns null, registration is skipped.
            timelineControl?.RegisterChild(dependencyObject);
        }
    }
}
