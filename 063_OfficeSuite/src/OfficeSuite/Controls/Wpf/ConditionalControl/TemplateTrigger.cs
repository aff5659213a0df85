/*
 * A DataTrigger whose write-only Template adds a ContentTemplate setter; each assignment adds
 * another setter.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Controls.Wpf.ConditionalControl
{
    public class TemplateTrigger : DataTrigger
    {
        public DataTemplate Template
        {
            set
            {
                Setters.Add(new Setter(ContentPresenter.ContentTemplateProperty, value));
            }
        }
    }
}
