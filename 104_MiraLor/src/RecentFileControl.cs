/*
 * Templated WPF control for one recent-file entry: it exposes the file's name, path, date, sharing
 * flags and the open, pin and unpin commands as dependency properties. Its only behavior in code
 * turns a left-button release on the template's ClickableGrid into a run of OpenFileCommand with
 * OpenFileCommandParameter. OnApplyTemplate has to run before clicks do anything, because it looks
 * up that grid and attaches the handler. A template without a Grid named ClickableGrid leaves the
 * control unclickable from code.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor
{
    /// <summary>
    /// Apart from the grid reference, every value lives in a dependency property, so each one can
    /// be set by style, binding or code.
    /// </summary>
    public class RecentFileControl : Control
    {
        /// <summary>
        /// Found in OnApplyTemplate and replaced each time a template is applied; it stays null
        /// when the template has no Grid named ClickableGrid.
        /// </summary>
        private Grid grid;

        // ContextMenuItemsSource property
        public static readonly DependencyProperty ContextMenuItemsSourceProperty =
            DependencyProperty.Register("ContextMenuItemsSource", typeof(IEnumerable), typeof(RecentFileControl), new PropertyMetadata());

        // ContextMenuItemsSource property accessor
        public IEnumerable ContextMenuItemsSource
        {
            // With an empty PropertyMetadata the default is null, so anything reading this must
            // allow for no items.
            get { return (IEnumerable)GetValue(ContextMenuItemsSourceProperty); }
            set { SetValue(ContextMenuItemsSourceProperty, value); }
        }

        // DropDownContextMenuItemSource Property
        public static readonly DependencyProperty DropDownContextMenuItemSourceProperty =
            DependencyProperty.Register("DropDownContextMenuItemSource", typeof(IEnumerable), typeof(RecentFileControl), new PropertyMetadata());

        // DropDownContextMenuItemSource property accessor
        public IEnumerable DropDownContextMenuItemSource
        {
            get { return (IEnumerable)GetValue(DropDownContextMenuItemSourceProperty); }
            set { SetValue(DropDownContextMenuItemSourceProperty, value); }
        }

        // IsFavorite property
        public static readonly DependencyProperty IsFavoriteProperty =
            DependencyProperty.Register("IsFavorite", typeof(bool), typeof(RecentFileControl), new PropertyMetadata());

        // IsFavorite property accessor
        public bool IsFavorite
        {
            // The empty PropertyMetadata makes the default false; no code in this class reads the
            // flag.
            get { return (bool)GetValue(IsFavoriteProperty); }
            set { SetValue(IsFavoriteProperty, value); }
        }

        // UnpinFileCommandParameter property
        public static readonly DependencyProperty UnpinFileCommandParameterProperty =
            DependencyProperty.Register("UnpinFileCommandParameter", typeof(object), typeof(RecentFileControl), new PropertyMetadata());

        // UnpinFileCommandParameter property accessor
        public object UnpinFileCommandParameter
        {
            // Untyped, so it can carry whatever the unpin command expects; this class never passes
            // it anywhere itself.
            get { return GetValue(UnpinFileCommandParameterProperty); }
            set { SetValue(UnpinFileCommandParameterProperty, value); }
        }

        // UnpinFileCommand property
        public static readonly DependencyProperty UnpinFileCommandProperty =
            DependencyProperty.Register("UnpinFileCommand", typeof(ICommand), typeof(RecentFileControl), new PropertyMetadata());

        // UnpinFileCommand property accessor
        public ICommand UnpinFileCommand
        {
            // Never invoked by this class's code; unlike OpenFileCommand, no handler here runs it.
            get { return (ICommand)GetValue(UnpinFileCommandProperty); }
            set { SetValue(UnpinFileCommandProperty, value); }
        }

        // PinFileCommand property
        public static readonly DependencyProperty PinFileCommandProperty =
            DependencyProperty.Register("PinFileCommand", typeof(ICommand), typeof(RecentFileControl), new PropertyMetadata());

        // PinFileCommand property accessor
        public ICommand PinFileCommand
        {
            // Like UnpinFileCommand, nothing in this class executes it, so any use comes from
            // outside this class's code.
            get { return (ICommand)GetValue(PinFileCommandProperty); }
            set { SetValue(PinFileCommandProperty, value); }
        }

        // PinFileCommandParameter property
        public static readonly DependencyProperty PinFileCommandParameterProperty =
            DependencyProperty.Register("PinFileCommandParameter", typeof(object), typeof(RecentFileControl), new PropertyMetadata());

        // PinFileCommandParameter property accessor
        public object PinFileCommandParameter
        {
            get { return GetValue(PinFileCommandParameterProperty); }
            set { SetValue(PinFileCommandParameterProperty, value); }
        }

        // Date property
        public static readonly DependencyProperty DateProperty =
            DependencyProperty.Register("Date", typeof(string), typeof(RecentFileControl), new PropertyMetadata());

        // Date property accessor
        public string Date
        {
            // Held as a ready-made string; nothing here parses or formats a date.
            get { return (string)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        // ShareOwnerName property
        public static readonly DependencyProperty ShareOwnerNameProperty =
            DependencyProperty.Register("ShareOwnerName", typeof(string), typeof(RecentFileControl),
                new PropertyMetadata());

        // ShareOwnerName property accessor
        public string ShareOwnerName
        {
            get { return (string)GetValue(ShareOwnerNameProperty); }
            set { SetValue(ShareOwnerNameProperty, value); }
        }

        // FullPath Property
        public static readonly DependencyProperty FullPathProperty =
            DependencyProperty.Register("FullPath", typeof(string), typeof(RecentFileControl),
                new PropertyMetadata());

        // FullPath property accessor
        public string FullPath
        {
            // Separate from OpenFileCommandParameter; the click handler opens with that parameter,
            // not with this path.
            get { return (string)GetValue(FullPathProperty); }
            set { SetValue(FullPathProperty, value); }
        }

        // IsShared Property
        public static readonly DependencyProperty IsSharedProperty =
            DependencyProperty.Register("IsShared", typeof(bool), typeof(RecentFileControl),
                new PropertyMetadata());

        // IsShared property accessor
        public bool IsShared
        {
            // Default false; no code here reads IsShared, IsSharedByOtherUser or ShareOwnerName.
            get { return (bool)GetValue(IsSharedProperty); }
            set { SetValue(IsSharedProperty, value); }
        }

        // IsSharedByOtherUser Property
        public static readonly DependencyProperty IsSharedByOtherUserProperty =
            DependencyProperty.Register("IsSharedByOtherUser", typeof(bool), typeof(RecentFileControl),
                new PropertyMetadata());

        // IsSharedByOtherUser property accessor
        public bool IsSharedByOtherUser
        {
            get { return (bool)GetValue(IsSharedByOtherUserProperty); }
            set { SetValue(IsSharedByOtherUserProperty, value); }
        }

        // FileName Property
        public static readonly DependencyProperty FileNameProperty =
            DependencyProperty.Register("FileName", typeof(string), typeof(RecentFileControl),
                new PropertyMetadata());

        // FileName property accessor
        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        // OpenFileCommand Property
        public static readonly DependencyProperty OpenFileCommandProperty =
            DependencyProperty.Register("OpenFileCommand", typeof(ICommand), typeof(RecentFileControl));

        // OpenFileCommand Property accessor
        public ICommand OpenFileCommand
        {
            // Registered without metadata, so it defaults to null; the click handler checks for
            // that before calling it.
            get { return (ICommand)GetValue(OpenFileCommandProperty); }
            set { SetValue(OpenFileCommandProperty, value); }
        }

        // OpenFileCommand Parameter Property
        public static readonly DependencyProperty OpenFileCommandParameterProperty =
            DependencyProperty.Register("OpenFileCommandParameter", typeof(object), typeof(RecentFileControl));

        // OpenFileCommand Parameter accessor
        public object OpenFileCommandParameter
        {
            // Passed unchanged to both CanExecute and Execute, and null is forwarded as it is.
            get { return GetValue(OpenFileCommandParameterProperty); }
            set { SetValue(OpenFileCommandParameterProperty, value); }
        }

        /// <summary>
        /// WPF calls this whenever a template is applied, which can happen more than once in the
        /// control's life.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as cast yields null instead of throwing when the part is missing or is not a
            // Grid.
            grid = GetTemplateChild("ClickableGrid") as Grid;
            if (grid != null)
            {
                // Ensure we don't attach multiple handlers
                grid.MouseLeftButtonUp -= Grid_MouseLeftButtonUp;
                // Removing a handler that was never attached does nothing, so this pair also works
                // on the first call.
                grid.MouseLeftButtonUp += Grid_MouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Acts on button release, not press, and leaves e.Handled unset, so the event keeps
        /// bubbling to parent elements.
        /// </summary>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The null check comes first so CanExecute is never called on a missing command; when
            // CanExecute returns false the release is ignored. Example: with OpenFileCommand null,
            // releasing the button over the grid does nothing.
            if (OpenFileCommand != null && OpenFileCommand.CanExecute(OpenFileCommandParameter))
            {
                OpenFileCommand.Execute(OpenFileCommandParameter);
            }
        }
    }
}
