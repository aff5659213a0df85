/*
 * Hosts the Menu from its dependency property inside the template's PART_MenuContainer Grid,
 * always in column 0. The Menu may be set before or after the template is applied. OnApplyTemplate
 * adds a Menu that was set earlier, and the change handler swaps menus once the container exists.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeWindowSpike.Toolbars
{
    public class MenuBar : ControlBase
    {
        public static readonly DependencyProperty MenuProperty = DependencyProperty.Register(
            nameof(Menu), typeof(Menu), typeof(MenuBar), new PropertyMetadata(OnMenuPropertyChanged));

        /// <summary>
        /// Stays null until OnApplyTemplate runs, which is how the change handler knows whether the
        /// template is ready.
        /// </summary>
        private Grid container;

        public MenuBar()
        {
            // Makes WPF look up the theme style keyed by MenuBar, which supplies the template
            // holding PART_MenuContainer.
            DefaultStyleKey = typeof(MenuBar);
        }

        public Menu Menu
        {
            get { return (Menu)GetValue(MenuProperty); }
            set { SetValue(MenuProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A Menu set before this runs is added here, because the change handler ignores it
            // while container is null.
            var previousContainer = this.container;
            this.container = GetRequiredTemplateChild<Grid>("PART_MenuContainer");

            if (this.Menu is Menu menu && !this.container.Children.Contains(menu))
            {
                // When the template is applied again, the menu is first detached from the old
                // grid, because a WPF element can have only one parent.
                previousContainer?.Children.Remove(menu);
                Grid.SetColumn(menu, 0);
                this.container.Children.Add(menu);
            }
        }

        private static void OnMenuPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MenuBar menuBar && menuBar.container is not null)
            {
                if (e.OldValue is Menu oldMenu && menuBar.container.Children.Contains(oldMenu))
                {
                    menuBar.container.Children.Remove(oldMenu);
                }

                // A null new value only removes the old menu and leaves the column empty.
                if (e.NewValue is Menu newMenu)
                {
                    Grid.SetColumn(newMenu, 0);
                    menuBar.container.Children.Add(newMenu);
                }
            }
        }
    }
}
