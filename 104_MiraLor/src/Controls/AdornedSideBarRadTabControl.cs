/*
 * Adds one bindable DataTemplate property, AdornerTemplate, to the Telerik RadTabControl. Its
 * default is null, and nothing in this class reads it, so only templates or styles that bind to it
 * give it an effect.
 */
using MiraLor.Utils.AttachedBehaviors;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace MiraLor.Controls
{
    public class AdornedSideBarRadTabControl : RadTabControl
    {
        public static readonly DependencyProperty AdornerTemplateProperty = DependencyProperty.Register("AdornerTemplate", typeof(DataTemplate), typeof(AdornedSideBarRadTabControl), new PropertyMetadata(null));

        public DataTemplate AdornerTemplate
        {
            get => (DataTemplate)GetValue(AdornerTemplateProperty);
            set => SetValue(AdornerTemplateProperty, value);
        }
    }
}
