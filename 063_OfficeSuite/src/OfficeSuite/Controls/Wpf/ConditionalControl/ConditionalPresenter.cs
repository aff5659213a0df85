/*
 * Shows content with a template chosen by conditions. Once initialized, it builds a Style whose
 * setter applies DefaultTemplate, and whose TemplateTrigger entries swap in other templates when
 * their data conditions match. The triggers and the default must be set before initialization, for
 * example in XAML.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Controls.Wpf.ConditionalControl
{
    public class ConditionalPresenter : ContentPresenter
    {
        /// <summary>
        /// Starts as the shared empty template, because the static constructor runs before any
        /// instance initializer.
        /// </summary>
        public DataTemplate DefaultTemplate { get; set; } = emptyDataTemplate;

        public List<TemplateTrigger> templateTriggers = new List<TemplateTrigger>();

        private static DataTemplate emptyDataTemplate;

        static ConditionalPresenter()
        {
            emptyDataTemplate = new DataTemplate();
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ConditionalPresenter), new FrameworkPropertyMetadata(typeof(ConditionalPresenter)));
        }

        public ConditionalPresenter()
        {
            Initialized += ConditionalPresenter_Initialized;
        }

        /// <summary>
        /// Replaces any Style assigned earlier, and triggers added after this point have no effect.
        /// </summary>
        private void ConditionalPresenter_Initialized(object sender, EventArgs e)
        {
            Style autoStyle = new Style(typeof(ConditionalPresenter));
            Setter styleSetter = new Setter(ContentPresenter.ContentTemplateProperty, DefaultTemplate);
            autoStyle.Setters.Add(styleSetter);

            foreach (var t in TemplateTriggers)
            {
                autoStyle.Triggers.Add(t);
            }

            Style = autoStyle;
        }

        public List<TemplateTrigger> TemplateTriggers
        {
            get { return templateTriggers; }
            set { templateTriggers = value; }
        }
    }
}
