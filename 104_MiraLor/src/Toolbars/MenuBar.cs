/*
 * Hosts a RadMenu in column 0 of the "PART_MenuContainer" Grid in its template. Menu may be set
 * before or after the template is applied. OnApplyTemplate places the current menu through
 * EnsureMenu, and later changes go through the property-changed callback, which swaps the old menu
 * for the new one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace MiraLor.Toolbars
{
    public class MenuBar : ControlBase
    {
        public static readonly DependencyProperty MenuProperty = DependencyProperty.Register(
            "Menu", typeof(RadMenu), typeof(MenuBar), new PropertyMetadata(OnMenuPropertyChanged));

        /// <summary>
        /// Null until OnApplyTemplate runs; both placement paths do nothing while it is null.
        /// </summary>
        private Grid container;

        public MenuBar()
        {
            DefaultStyleKey = typeof(MenuBar);
        }

        public RadMenu Menu
        {
            get { return (RadMenu)GetValue(MenuProperty); }
            set { SetValue(MenuProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            container = this.GetRequiredTemplateChild<Grid>("PART_MenuContainer");
            EnsureMenu();
        }

        private static void OnMenuPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bar = d as MenuBar;
            // A menu set before the template exists is skipped here and added later by EnsureMenu.
            if (bar != null && bar.container != null)
            {
                var oldMenu = e.OldValue as RadMenu;
                if (oldMenu != null && bar.container.Children.Contains(oldMenu))
                {
                    bar.container.Children.Remove(oldMenu);
                }

                var newMenu = e.NewValue as RadMenu;
                if (newMenu != null)
                {
                    Grid.SetColumn(newMenu, 0);
                    bar.container.Children.Add(newMenu);
                }
            }
        }

        private void EnsureMenu()
        {
            if (container != null)
            {
                // Clearing first empties the whole Grid, so a reapplied template never keeps a
                // stale menu beside the current one.
                container.Children.Clear();

                if (Menu != null)
                {
                    Grid.SetColumn(Menu, 0);
                    container.Children.Add(Menu);
                }
            }
        }
    }
}
