/*
 * Find-and-replace panel that exposes its state and commands as dependency properties so a host
 * can bind them. Each button handler first checks the matching enabled flag, then raises a plain
 * .NET event, then passes the bound command to DelegateAndRoutedCommandsManager.CallExecute, so
 * event subscribers always run before the command. The replace handlers also move focus to the
 * find-next button before doing either. SearchInvoked and ReplaceInvoked let other inputs reuse
 * the find-next and replace paths, with the same checks.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor
{
    public partial class ReplaceControl : UserControl
    {
        #region Dependency properties
        /// <summary>
        /// Each registered name must match its CLR wrapper's name, because XAML and bindings go
        /// through the registered property and not through the wrapper's getter or setter.
        /// </summary>
        public static readonly DependencyProperty HasRunningOperationProperty = DependencyProperty.Register(
            "HasRunningOperation", typeof(bool), typeof(ReplaceControl),
            new PropertyMetadata(false));
        public bool HasRunningOperation
        {
            get { return (bool)GetValue(HasRunningOperationProperty); }
            set { SetValue(HasRunningOperationProperty, value); }
        }

        public static readonly DependencyProperty FindTextProperty = DependencyProperty.Register(
            "FindText", typeof(string), typeof(ReplaceControl),
            new PropertyMetadata(string.Empty));
        public string FindText
        {
            get { return (string)GetValue(FindTextProperty); }
            set { SetValue(FindTextProperty, value); }
        }

        public static readonly DependencyProperty ReplaceTextProperty = DependencyProperty.Register(
            "ReplaceText", typeof(string), typeof(ReplaceControl),
            new PropertyMetadata(string.Empty));
        public string ReplaceText
        {
            get { return (string)GetValue(ReplaceTextProperty); }
            set { SetValue(ReplaceTextProperty, value); }
        }

        public static readonly DependencyProperty FlagCaseSensitiveProperty = DependencyProperty.Register(
            "FlagCaseSensitive", typeof(bool), typeof(ReplaceControl),
            new PropertyMetadata(false));
        public bool FlagCaseSensitive
        {
            get { return (bool)GetValue(FlagCaseSensitiveProperty); }
            set { SetValue(FlagCaseSensitiveProperty, value); }
        }

        public static readonly DependencyProperty FlagMatchWholeWordsProperty = DependencyProperty.Register(
            "FlagMatchWholeWords", typeof(bool), typeof(ReplaceControl),
            new PropertyMetadata(false));
        public bool FlagMatchWholeWords
        {
            get { return (bool)GetValue(FlagMatchWholeWordsProperty); }
            set { SetValue(FlagMatchWholeWordsProperty, value); }
        }

        public static readonly DependencyProperty HasSearchInSelectionProperty = DependencyProperty.Register(
            "HasSearchInSelection", typeof(bool), typeof(ReplaceControl),
            new PropertyMetadata(false));
        public bool HasSearchInSelection
        {
            get { return (bool)GetValue(HasSearchInSelectionProperty); }
            set { SetValue(HasSearchInSelectionProperty, value); }
        }

        public static readonly DependencyProperty FlagSearchInSelectionProperty = DependencyProperty.Register(
            "FlagSearchInSelection", typeof(bool), typeof(ReplaceControl),
            new PropertyMetadata(false));
        public bool FlagSearchInSelection
        {
            get { return (bool)GetValue(FlagSearchInSelectionProperty); }
            set { SetValue(FlagSearchInSelectionProperty, value); }
        }

        /// <summary>
        /// This is the only flag registered with a default of true, so the search-in-selection
        /// option starts enabled until something sets it to false.
        /// </summary>
        public static readonly DependencyProperty IsSearchInSelectionEnabledProperty = DependencyProperty.Register(
                "IsSearchInSelectionEnabled", typeof(bool), typeof(ReplaceControl),
            new PropertyMetadata(true));
        public bool IsSearchInSelectionEnabled
        {
            get { return (bool)GetValue(IsSearchInSelectionEnabledProperty); }
            set { SetValue(IsSearchInSelectionEnabledProperty, value); }
        }

        /// <summary>
        /// The default BindingList is created once, when the property is registered. It is the
        /// default value of every ReplaceControl that is never given its own list, so items added
        /// to it through one such control appear in all of them.
        /// </summary>
        public static readonly DependencyProperty FindTextItemsProperty = DependencyProperty.Register(
            "FindTextItems", typeof(IEnumerable), typeof(ReplaceControl),
            new PropertyMetadata(new BindingList<string>()));
        public IEnumerable FindTextItems
        {
            get { return (IEnumerable)GetValue(FindTextItemsProperty); }
            set { SetValue(FindTextItemsProperty, value); }
        }

        /// <summary>
        /// Same shared-default arrangement as FindTextItems.
        /// </summary>
        public static readonly DependencyProperty ReplaceTextItemsProperty = DependencyProperty.Register(
            "ReplaceTextItems", typeof(IEnumerable), typeof(ReplaceControl),
            new PropertyMetadata(new BindingList<string>()));
        public IEnumerable ReplaceTextItems
        {
            get { return (IEnumerable)GetValue(ReplaceTextItemsProperty); }
            set { SetValue(ReplaceTextItemsProperty, value); }
        }

        /// <summary>
        /// All three commands default to null; the click handlers pass whatever is bound, including
        /// null, to CallExecute.
        /// </summary>
        public static readonly DependencyProperty FindNextCommandProperty = DependencyProperty.Register(
            "FindNextCommand", typeof(ICommand), typeof(ReplaceControl), new PropertyMetadata(null));
        public ICommand FindNextCommand
        {
            get { return (ICommand)GetValue(FindNextCommandProperty); }
            set { SetValue(FindNextCommandProperty, value); }
        }

        public static readonly DependencyProperty ReplaceCommandProperty = DependencyProperty.Register(
            "ReplaceCommand", typeof(ICommand), typeof(ReplaceControl), new PropertyMetadata(null));
        public ICommand ReplaceCommand
        {
            get { return (ICommand)GetValue(ReplaceCommandProperty); }
            set { SetValue(ReplaceCommandProperty, value); }
        }

        public static readonly DependencyProperty ReplaceAllCommandProperty = DependencyProperty.Register(
            "ReplaceAllCommand", typeof(ICommand), typeof(ReplaceControl), new PropertyMetadata(null));
        public ICommand ReplaceAllCommand
        {
            get { return (ICommand)GetValue(ReplaceAllCommandProperty); }
            set { SetValue(ReplaceAllCommandProperty, value); }
        }

        /// <summary>
        /// IsFindEnabled and IsReplaceEnabled both default to false, so the click handlers do
        /// nothing until a binding or setter turns them on.
        /// </summary>
        public static readonly DependencyProperty IsFindEnabledProperty = DependencyProperty.Register(
            "IsFindEnabled", typeof(bool), typeof(ReplaceControl),
            new PropertyMetadata(false));
        public bool IsFindEnabled
        {
            get { return (bool)GetValue(IsFindEnabledProperty); }
            set { SetValue(IsFindEnabledProperty, value); }
        }

        public static readonly DependencyProperty IsReplaceEnabledProperty = DependencyProperty.Register(
            "IsReplaceEnabled", typeof(bool), typeof(ReplaceControl),
            new PropertyMetadata(false));
        public bool IsReplaceEnabled
        {
            get { return (bool)GetValue(IsReplaceEnabledProperty); }
            set { SetValue(IsReplaceEnabledProperty, value); }
        }

        /// <summary>
        /// Stored here as a bool, while ReplaceControlViewModel exposes a property of the same name
        /// as a Visibility.
        /// </summary>
        public static readonly DependencyProperty IsReplaceDisplayedProperty = DependencyProperty.Register(
            "IsReplaceDisplayed", typeof(bool), typeof(ReplaceControl),
            new PropertyMetadata(false));
        public bool IsReplaceDisplayed
        {
            get { return (bool)GetValue(IsReplaceDisplayedProperty); }
            set { SetValue(IsReplaceDisplayedProperty, value); }
        }

        public static readonly DependencyProperty IsSearchOptionsCollapsedProperty = DependencyProperty.Register(
            "IsSearchOptionsCollapsed", typeof(bool), typeof(ReplaceControl),
            new PropertyMetadata(false));

        public bool IsSearchOptionsCollapsed
        {
            get { return (bool)GetValue(IsSearchOptionsCollapsedProperty); }
            set { SetValue(IsSearchOptionsCollapsedProperty, value); }
        }

        #endregion

        public ReplaceControl()
        {
            InitializeComponent();

            // This is assigned after InitializeComponent as a local value, so it replaces any
            // local value or one-way binding the XAML put on this property.
            HasRunningOperation = false;
        }

        #region Events
        /// <summary>
        /// The button handlers raise these events before the bound command executes, passing the
        /// original sender and arguments through.
        /// </summary>
        public event EventHandler<RoutedEventArgs> ReplaceClick;

        public event EventHandler<RoutedEventArgs> ReplaceAllClick;

        public event EventHandler<RoutedEventArgs> FindNextClick;

        #endregion

        /// <summary>
        /// When IsFindEnabled is false the click is ignored entirely, so neither the event nor the
        /// command fires.
        /// </summary>
        private void OnFindNextClicked(object sender, RoutedEventArgs e)
        {
            if (IsFindEnabled)
            {
                FindNextClick?.Invoke(sender, e);
                DelegateAndRoutedCommandsManager.CallExecute(FindNextCommand);
            }
        }

        private void OnReplaceClicked(object sender, RoutedEventArgs e)
        {
            if (IsReplaceEnabled)
            {
                // Focus moves before the event and command run, so their handlers see the
                // find-next button as the focused element instead of the replace button.
                xFindNextButton.Focus();
                ReplaceClick?.Invoke(sender, e);
                DelegateAndRoutedCommandsManager.CallExecute(ReplaceCommand);
            }
        }

        private void OnReplaceAllClicked(object sender, RoutedEventArgs e)
        {
            // Only IsReplaceEnabled gates this handler; IsFindEnabled is not checked here.
            if (IsReplaceEnabled)
            {
                xFindNextButton.Focus();
                ReplaceAllClick?.Invoke(sender, e);
                DelegateAndRoutedCommandsManager.CallExecute(ReplaceAllCommand);
            }
        }

        /// <summary>
        /// Goes through OnFindNextClicked so the IsFindEnabled check and the event-then-command
        /// order apply to this input too.
        /// </summary>
        private void SearchInvoked(object sender, RoutedEventArgs e)
        {
            OnFindNextClicked(sender, e);
        }

        /// <summary>
        /// Reuses the single-replace path, not the replace-all one.
        /// </summary>
        private void ReplaceInvoked(object sender, RoutedEventArgs e)
        {
            OnReplaceClicked(sender, e);
        }
    }
}
