/*
 * Picks the chart options template from the runtime type of the bound view model and falls back to
 * the base selector when no type matches.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Each template is set from XAML; a template left unset makes the matching item get null.
    /// </summary>
    public class ChartPropertiesContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LegendOptionsTemplate { get; set; }
        public DataTemplate ValueAxisOptionsTemplate { get; set; }
        public DataTemplate CategoryAxisOptionsTemplate { get; set; }
        public DataTemplate DateAxisOptionsTemplate { get; set; }
        public DataTemplate DepthAxisOptionsTemplate { get; set; }
        public DataTemplate DataLabelsOptionsTemplate { get; set; }
        public DataTemplate ErrorBarsOptionsTemplate { get; set; }
        public DataTemplate TrendlineOptionsTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The first matching check wins, so the order of these tests matters if any of these
            // view model types derive from one another.
            if (item is LegendPropertiesViewModel)
            {
                return LegendOptionsTemplate;
            }
            else if (item is ValueAxisPropertiesViewModel)
            {
                return ValueAxisOptionsTemplate;
            }
            else if (item is DateAxisPropertiesViewModel)
            {
                return DateAxisOptionsTemplate;
            }
            else if (item is CategoryAxisPropertiesViewModel)
            {
                return CategoryAxisOptionsTemplate;
            }
            else if (item is DepthAxisPropertiesViewModel)
            {
                return DepthAxisOptionsTemplate;
            }
            else if (item is DataLabelsPropertiesViewModel)
            {
                return DataLabelsOptionsTemplate;
            }
            else if (item is ErrorBarsPropertiesViewModel)
            {
                return ErrorBarsOptionsTemplate;
            }
            else if (item is TrendlinePropertiesViewModel)
            {
                return TrendlineOptionsTemplate;
            }

            // Items of any other type, including null, get whatever the base DataTemplateSelector
            // returns.
            return base.SelectTemplate(item, container);
        }
    }
}
