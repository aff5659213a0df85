/*
 * A search and replace panel whose buttons carry the commands; its code-behind adds keyboard and
 * focus handling. Enter in the find box runs the find-next command, and Enter in the replace box
 * runs the replace command. After a replace or replace-all click, focus moves to the find-next
 * button. Four dependency properties let a host collapse the search options and show or hide the
 * replace, replace-all and previous buttons. ReplaceVisibility is instead a plain property that
 * reports changes through INotifyPropertyChanged, so bindings to it refresh only when its setter
 * receives a new value.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Spreadsheet;

namespace Spreadsheet.Controls
{
    public partial class FindAndReplaceContent : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty IsSearchOptionsCollapsedProperty =
            DependencyProperty.Register("IsSearchOptionsCollapsed",
                                        typeof(bool),
                                        typeof(FindAndReplaceContent),
                                        new PropertyMetadata(false));

        /// <summary>
        /// The three button visibility properties all start Visible, unlike ReplaceVisibility,
        /// which starts Hidden.
        /// </summary>
        public static readonly DependencyProperty ReplaceButtonVisibilityProperty =
            DependencyProperty.Register("ReplaceButtonVisibility",
                                        typeof(Visibility),
                                        typeof(FindAndReplaceContent),
                                        new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty ReplaceAllButtonVisibilityProperty =
            DependencyProperty.Register("ReplaceAllButtonVisibility",
                                        typeof(Visibility),
                                        typeof(FindAndReplaceContent),
                                        new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty PreviouseButtonVisibilityProperty =
            DependencyProperty.Register("PreviouseButtonVisibility",
                                        typeof(Visibility),
                                        typeof(FindAndReplaceContent),
                                        new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Backing field for ReplaceVisibility; Hidden still reserves layout space, where Collapsed
        /// would not.
        /// </summary>
        private Visibility replaceVisibility = Visibility.Hidden;

        public FindAndReplaceContent()
        {
            InitializeComponent();
        }

        public bool IsSearchOptionsCollapsed
        {
            get { return (bool)GetValue(IsSearchOptionsCollapsedProperty); }
            set { SetValue(IsSearchOptionsCollapsedProperty, value); }
        }

        public Visibility ReplaceButtonVisibility
        {
            get { return (Visibility)GetValue(ReplaceButtonVisibilityProperty); }
            set { SetValue(ReplaceButtonVisibilityProperty, value); }
        }

        public Visibility ReplaceAllButtonVisibility
        {
            get { return (Visibility)GetValue(ReplaceAllButtonVisibilityProperty); }
            set { SetValue(ReplaceAllButtonVisibilityProperty, value); }
        }

        public Visibility PreviouseButtonVisibility
        {
            get { return (Visibility)GetValue(PreviouseButtonVisibilityProperty); }
            set { SetValue(PreviouseButtonVisibilityProperty, value); }
        }

        public Visibility ReplaceVisibility
        {
            get { return replaceVisibility; }
            set
            {
                // Setting the same value again raises no notification.
                if (value != replaceVisibility)
                {
                    replaceVisibility = value;

                    // raise the visibility changed property
                    RaisePropertyChanged("ReplaceVisibility");
                }
            }
        }        

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            // With no subscribers the event is null, and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private void xFindText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The key is marked handled before the command runs, so this Enter goes no
                // further.
                e.Handled = true;
                // The command is read from the button when the key is pressed, so it follows
                // whatever the button is currently bound to; the string "true" is the parameter
                // for both the CanExecute check and the run.
                ICommand cmdFindNext = FindNextButton.Command;
                if (cmdFindNext != null && cmdFindNext.CanExecute("true"))
                {
                    cmdFindNext.Execute("true");
                }
            }
        }

        private void xReplaceText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Unlike the find box, Enter here is not marked handled, and the replace command
                // gets a null parameter.
                ICommand cmdFindNext = ReplaceButton.Command;
                if (cmdFindNext != null && cmdFindNext.CanExecute(null))
                {
                    cmdFindNext.Execute(null);
                }
            }
        }

        private void ReplaceButton_Click(object sender, RoutedEventArgs e)
        {
            // Moves keyboard focus from the clicked button to the find-next button.
            this.FindNextButton.Focus();
        }

        private void ReplaceAllButton_Click(object sender, RoutedEventArgs e)
        {
            // Replace-all ends with the same focus move to the find-next button.
            this.FindNextButton.Focus();
        }
    }
}
