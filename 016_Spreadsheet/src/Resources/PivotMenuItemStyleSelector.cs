/*
 * Chooses a MenuItem style per item for pivot expand/collapse menus. PivotExpandCollapseUIData
 * items get a style that binds the header, command and command parameter.
 * PivotExpandCollapseRibbonIdUIData items get a style that binds a ribbon control id. Null items
 * get the separator style and all other items the default menu item style. The two bound styles
 * are built on first use and then reused by this selector instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Spreadsheet.ViewModels;

namespace Spreadsheet.Resources
{
    /// <summary>
    /// Only for know we only have two basic cases, one for item with header about bind data
    /// and other to work on RibbonMenu Commands.
    /// If in the future other cases will be needed this class will be delivered on multiple selectors.
    /// </summary>
    public class PivotMenuItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// Filled in by the property getters below; null means the style has not been built yet.
        /// </summary>
        private Style _style1 = null;
        private Style _style2 = null;
        public Style DynItemStyle
        {
            get { return _style1 ?? (_style1 = CreateDynItemStyle()); }
        }
        public Style RibbonIdItemStyle
        {
            get { return _style2 ?? (_style2 = CreateRibbonIdItemStyle()); }
        }

        #region Override Methods

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is PivotExpandCollapseUIData)
            {
                return DynItemStyle;
            }
            if (item is PivotExpandCollapseRibbonIdUIData)
            {
                return RibbonIdItemStyle;
            }
            // Checked after the type tests, which never match null. The separator and default
            // styles are looked up in application resources on every call and come back null if
            // the resource is missing or is not a Style.
            if (item == null)
            {
                return Application.Current.Resources["DefaultSeparatorMenuItemStylePlain"] as Style;
            }

            return Application.Current.Resources["DefaultMenuItemStyle"] as Style;
        }

        #endregion

        #region Item Builder

        private Style CreateDynItemStyle()
        {
            Style baseBinding = Application.Current.Resources["DefaultMenuItemStyle"] as Style;
            Style result = new System.Windows.Style(typeof(System.Windows.Controls.MenuItem), baseBinding);

            // These bindings name no source, so they resolve against the menu item's DataContext,
            // which for a generated container is the PivotExpandCollapseUIData item.
            result.Setters.Add(new Setter { Property = System.Windows.Controls.MenuItem.HeaderProperty, Value = new Binding("DisplayString") });
            result.Setters.Add(new Setter { Property = System.Windows.Controls.MenuItem.CommandProperty, Value = new Binding("DynamicCollapseExpandCommand") });
            result.Setters.Add(new Setter { Property = System.Windows.Controls.MenuItem.CommandParameterProperty, Value = new Binding("FieldIndex") });

            return result;
        }

        private Style CreateRibbonIdItemStyle()
        {
            Style baseBinding = Application.Current.Resources["DefaultMenuItemStyle"] as Style;
            Style result = new System.Windows.Style(typeof(System.Windows.Controls.MenuItem), baseBinding);

            result.Setters.Add(new Setter { Property = MiraLor.ResourceManagement.RibbonControl.IdProperty, Value = new Binding("RibbonControlId") });

            return result;
        }

        #endregion
    }
}
