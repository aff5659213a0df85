/*
 * Code-behind for a navigator control that exposes dependency properties for a host to set or
 * bind: navigated items, a navigation command, a cloud name, two visibility switches and a root
 * icon's image key and tooltip. The constructor only loads the XAML, and no property has a change
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for NavigatorUserControl.xaml
    /// </summary>
    public partial class NavigatorUserControl : UserControl
    {
        /// <summary>
        /// Registered under this owner type, so it is a separate property from any other control
        /// that uses the same name. It has no default and stays null until set.
        /// </summary>
        public static readonly DependencyProperty NavigatedItemsProperty
            = DependencyProperty.Register("NavigatedItems", typeof(IEnumerable), typeof(NavigatorUserControl));

        public IEnumerable NavigatedItems
        {
            get { return (IEnumerable)GetValue(NavigatedItemsProperty); }
            set { SetValue(NavigatedItemsProperty, value); }
        }

        public static readonly DependencyProperty NavigateCommandProperty
            = DependencyProperty.Register("NavigateCommand", typeof(ICommand), typeof(NavigatorUserControl));

        public ICommand NavigateCommand
        {
            get { return (ICommand)GetValue(NavigateCommandProperty); }
            set { SetValue(NavigateCommandProperty, value); }
        }

        /// <summary>
        /// Plain string with no metadata, so it reads as null until a host assigns it.
        /// </summary>
        public static readonly DependencyProperty CloudNameProperty
            = DependencyProperty.Register("CloudName", typeof(string), typeof(NavigatorUserControl));

        public string CloudName
        {
            get { return (string)GetValue(CloudNameProperty); }
            set { SetValue(CloudNameProperty, value); }
        }

        /// <summary>
        /// Defaults to Visible, so a host must set Collapsed or Hidden explicitly to hide it.
        /// </summary>
        public static readonly DependencyProperty NewFolderVisibilityProperty
            = DependencyProperty.Register("NewFolderVisibility", typeof(Visibility), typeof(NavigatorUserControl), new PropertyMetadata(Visibility.Visible));

        public Visibility NewFolderVisibility
        {
            get { return (Visibility)GetValue(NewFolderVisibilityProperty); }
            set { SetValue(NewFolderVisibilityProperty, value); }
        }

        /// <summary>
        /// Also defaults to Visible, and it is set separately from NewFolderVisibility.
        /// </summary>
        public static readonly DependencyProperty HeaderTextVisibilityProperty
            = DependencyProperty.Register("HeaderTextVisibility", typeof(Visibility), typeof(NavigatorUserControl), new PropertyMetadata(Visibility.Visible));

        public Visibility HeaderTextVisibility
        {
            get { return (Visibility)GetValue(HeaderTextVisibilityProperty); }
            set { SetValue(HeaderTextVisibilityProperty, value); }
        }

        /// <summary>
        /// Holds a key string rather than an image. This property and the tooltip below have no
        /// defaults.
        /// </summary>
        public static readonly DependencyProperty RootIconImageKeyProperty
            = DependencyProperty.Register("RootIconImageKey", typeof(string), typeof(NavigatorUserControl));
        public string RootIconImageKey
        {
            get { return (string)GetValue(RootIconImageKeyProperty); }
            set { SetValue(RootIconImageKeyProperty, value); }
        }

        public static readonly DependencyProperty RootIconToolTipProperty
            = DependencyProperty.Register("RootIconToolTip", typeof(string), typeof(NavigatorUserControl));
        public string RootIconToolTip
        {
            get { return (string)GetValue(RootIconToolTipProperty); }
            set { SetValue(RootIconToolTipProperty, value); }
        }

        public NavigatorUserControl()
        {
            InitializeComponent();
        }
    }
}
