/*
 * A labelled recipient list control that exposes the label text, its brush and visibility, the
 * recipient collection, a font weight and regex highlight matches as dependency properties for
 * binding. Selected recipients are copied to the clipboard as a semicolon-separated list of
 * display names by the copy click and Ctrl+C handlers. The list's selection changes are passed on
 * through RecipientSelectionChanged. The selection is cleared when keyboard focus leaves the list
 * for anything other than the list's own context menu, and on mouse down.
 */
using QuareFen.Wpf.Utils;
using ClipboardSafe = PDF.Controls.ClipboardSafe;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace OfficeSuite.Mail.Wpf.Views
{
    /// <summary>
    /// Interaction logic for LabelAddressView.xaml
    /// </summary>
    public partial class LabelAddressView : UserControl
    {
        /// <summary>
        /// Recipients shown in the list; each instance starts with its own empty collection from
        /// the constructor rather than the null metadata default.
        /// </summary>
        public ObservableCollection<RecipientViewModel> AddressText
        {
            get => (ObservableCollection<RecipientViewModel>)GetValue(AddressTextProperty);
            set => SetValue(AddressTextProperty, value);
        }

        public static readonly DependencyProperty AddressTextProperty =
            DependencyProperty.Register("AddressText", typeof(ObservableCollection<RecipientViewModel>), typeof(LabelAddressView),
                new PropertyMetadata(null));

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        public static readonly DependencyProperty LabelTextProperty =
            DependencyProperty.Register("LabelText", typeof(string), typeof(LabelAddressView));

        public Brush LabelTextForeground
        {
            get => (Brush)GetValue(LabelTextForegroundProperty);
            set => SetValue(LabelTextForegroundProperty, value);
        }

        public static readonly DependencyProperty LabelTextForegroundProperty =
            DependencyProperty.Register("LabelTextForeground", typeof(Brush), typeof(LabelAddressView),
                new PropertyMetadata(Brushes.Black));

        public Visibility LabelTextVisibility
        {
            get => (Visibility)GetValue(LabelTextVisibilityProperty);
            set => SetValue(LabelTextVisibilityProperty, value);
        }

        public static readonly DependencyProperty LabelTextVisibilityProperty =
            DependencyProperty.Register("LabelTextVisibility", typeof(Visibility), typeof(LabelAddressView),
                new PropertyMetadata(Visibility.Visible));

        public FontWeight AddressTextFontWeight
        {
            get => (FontWeight)GetValue(AddressTextFontWeightProperty);
            set => SetValue(AddressTextFontWeightProperty, value);
        }

        public static readonly DependencyProperty AddressTextFontWeightProperty =
            DependencyProperty.Register("AddressTextFontWeight", typeof(FontWeight), typeof(LabelAddressView));

        /// <summary>
        /// Regex matches to highlight; because the metadata has AffectsRender, assigning a new
        /// collection invalidates rendering.
        /// </summary>
        public MatchCollection HighlightMatches
        {
            get { return (MatchCollection)GetValue(HighlightMatchesProperty); }
            set { SetValue(HighlightMatchesProperty, value); }
        }

        public static readonly DependencyProperty HighlightMatchesProperty =
            DependencyProperty.Register(nameof(HighlightMatches), typeof(MatchCollection), typeof(LabelAddressView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Raised from the list box's selection handler with this control as sender and the
        /// original event arguments.
        /// </summary>
        public event SelectionChangedEventHandler RecipientSelectionChanged;

        public LabelAddressView()
        {
            // SetCurrentValue supplies a fresh collection without replacing a binding, so a
            // binding on AddressText still takes over when one is present.
            SetCurrentValue(AddressTextProperty, new ObservableCollection<RecipientViewModel>());
            InitializeComponent();
        }

        private void RecipientsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RecipientSelectionChanged?.Invoke(this, e);
        }

        public void ClearSelection()
        {
            RecipientListBox.SelectedItems?.Clear();
        }

        private void CopyRecipients()
        {
            // Only RecipientViewModel items are kept; with Ann and Bob selected the clipboard gets
            // "Ann; Bob", and an empty selection joins to an empty string.
            var items = RecipientListBox.SelectedItems.OfType<RecipientViewModel>().Select(c => c.DisplayName);

            ClipboardSafe.SetText(string.Join("; ", items));
        }

        private void CopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CopyRecipients();
        }

        private void LabelAddressControl_KeyDown(object sender, KeyEventArgs e)
        {
            // The bitwise test requires Control but allows other modifiers as well, so
            // Ctrl+Shift+C also copies.
            if (e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                CopyRecipients();
            }
        }

        private void SelectAllMenuItem_Click(object sender, RoutedEventArgs e)
        {
            RecipientListBox.SelectAll();
        }

        private void RecipientListBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus moving between elements inside the list box keeps the selection.
            if (RecipientListBox.IsKeyboardFocusWithin)
            {
                return;
            }

            // Keep the selection while the list box's own context menu is open
            if (e.NewFocus is ContextMenu contextMenu)
            {
                // Only a context menu placed on this list box keeps the selection; a menu opened
                // for another element clears it.
                if (contextMenu.PlacementTarget != RecipientListBox)
                {
                    RecipientListBox.UnselectAll();
                }
            }
            else
            {
                // Focus going to anything that is not a context menu clears the selection.
                RecipientListBox.UnselectAll();
            }
        }

        private void RecipientListBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse press that reaches this handler clears the whole selection.
            RecipientListBox.UnselectAll();
        }
    }
}
