/*
 * A content control that, on its first load, finds a NewFileTemplates child through
 * FindChildByType. It then mirrors that child's AllTemplatesDisplayed flag through a one-way
 * binding, so surrounding markup can react to whether every template fits.
 */
namespace MiraLor
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class TemplatesContentControl : ContentControl
    {
        /// <summary>
        /// Defaults to true, so the control reports all templates as displayed until a child is
        /// found and bound.
        /// </summary>
        public static readonly DependencyProperty AllTemplatesDisplayedProperty = DependencyProperty.Register("AllTemplatesDisplayed", typeof(bool), typeof(TemplatesContentControl), new PropertyMetadata(true));

        public bool AllTemplatesDisplayed
        {
            get { return (bool)GetValue(AllTemplatesDisplayedProperty); }
            set { SetValue(AllTemplatesDisplayedProperty, value); }
        }

        public TemplatesContentControl()
        {
            this.Loaded += TemplatesContentControl_Loaded;
        }

        private void TemplatesContentControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first means the lookup and binding run only on the first Loaded, not
            // on later reloads.
            this.Loaded -= TemplatesContentControl_Loaded;

            var template = this.FindChildByType<NewFileTemplates>();
            // With no NewFileTemplates child, no binding is made and the property keeps its
            // default or locally set value.
            if (template != null)
            {
                var binding = new Binding("AllTemplatesDisplayed") { Source = template, Mode = BindingMode.OneWay };
                this.SetBinding(AllTemplatesDisplayedProperty, binding);
            }
        }
    }
}
