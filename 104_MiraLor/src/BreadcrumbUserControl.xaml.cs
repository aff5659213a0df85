/*
 * Code-behind for a breadcrumb control that exposes four dependency properties for a host to set
 * or bind: the navigated items, a navigation command, and a root icon's image key and tooltip. The
 * constructor only loads the XAML.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for BreadcrumbUserControl.xaml
    /// </summary>
    public partial class BreadcrumbUserControl : UserControl
    {
        /// <summary>
        /// Typed as the non-generic IEnumerable, so any collection can be bound. There is no
        /// default value, so the property stays null until a host supplies it.
        /// </summary>
        public static readonly DependencyProperty NavigatedItemsProperty
            = DependencyProperty.Register("NavigatedItems", typeof(IEnumerable), typeof(BreadcrumbUserControl));

        public IEnumerable NavigatedItems
        {
            get { return (IEnumerable)GetValue(NavigatedItemsProperty); }
            set { SetValue(NavigatedItemsProperty, value); }
        }

        public static readonly DependencyProperty NavigateCommandProperty
            = DependencyProperty.Register("NavigateCommand", typeof(ICommand), typeof(BreadcrumbUserControl));

        public ICommand NavigateCommand
        {
            get { return (ICommand)GetValue(NavigateCommandProperty); }
            set { SetValue(NavigateCommandProperty, value); }
        }

        /// <summary>
        /// Holds a key string, not an image; no metadata is given, so both this and the tooltip
        /// start as null.
        /// </summary>
        public static readonly DependencyProperty RootIconImageKeyProperty
        = DependencyProperty.Register("RootIconImageKey", typeof(string), typeof(BreadcrumbUserControl));
        public string RootIconImageKey
        {
            get { return (string)GetValue(RootIconImageKeyProperty); }
            set { SetValue(RootIconImageKeyProperty, value); }
        }

        public static readonly DependencyProperty RootIconToolTipProperty
            = DependencyProperty.Register("RootIconToolTip", typeof(string), typeof(BreadcrumbUserControl));
        public string RootIconToolTip
        {
            get { return (string)GetValue(RootIconToolTipProperty); }
            set { SetValue(RootIconToolTipProperty, value); }
        }

        public BreadcrumbUserControl()
        {
            InitializeComponent();
        }
    }
}
