using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using PDF.Controls;

namespace PDFCommon.Views.Ribbon.CommonControls
{
    /// <summary>
    /// Interaction logic for ZoomLevelComboBox.xaml
    /// </summary>
    public partial class WpfZoomLevelComboBox
    {
        /// <summary>
        /// Set when a list item is picked so the next text change pushes the new text to the
        /// binding source.
        /// </summary>
        private bool shouldUpdateSourceTextProperty;
        /// <summary>
        /// Set after a fit option is chosen so the next empty-text change restores the bound text
        /// instead of leaving the box blank.
        /// </summary>
        private bool shouldUpdateTargetProperty;

        public WpfZoomLevelComboBox()
        {
            InitializeComponent();
            DataContextChanged += ZoomLevelComboBox_DataContextChanged;
        }


        /// <summary>
        /// Moves the Zoom listener from the old view model to the new one so a replaced document
        /// stops driving this box.
        /// </summary>
        void ZoomLevelComboBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                // Model is read from the new DataContext, which must be a PdfDocumentViewModel or
                // this throws.
                Model.PropertyChanged += Model_PropertyChanged;
            }

            if (e.OldValue != null)
            {
                ((PdfDocumentViewModel)e.OldValue).PropertyChanged -= Model_PropertyChanged;
            }
        }

        void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Zoom")
            {
                SelectZoomLevel();
            }
        }

        public DocumentView DocumentView
        {
            get { return (DocumentView)GetValue(DocumentViewProperty); }
            set { SetValue(DocumentViewProperty, value); }
        }

        public static readonly DependencyProperty DocumentViewProperty =
          DependencyProperty.Register("DocumentView", typeof(DocumentView),
            typeof(WpfZoomLevelComboBox), new PropertyMetadata(null));

        internal PdfDocumentViewModel Model { get { return this.DataContext as PdfDocumentViewModel; } }

        public string Zoom
        {
            get { return (string)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register("Zoom", typeof(string), typeof(WpfZoomLevelComboBox), new PropertyMetadata(null));


        /// <summary>
        /// Applies typed text such as "150%"; focus is moved away first so the text box commits its
        /// edit.
        /// </summary>
        private void OnZoom(object sender, ExecutedRoutedEventArgs args)
        {
            args.Handled = true;
            var zoomPercentageConverter = new ZoomPercentageConverter();
            MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
            try
            {
                var scale = (double) zoomPercentageConverter.ConvertBack(Text, typeof (double), null, CultureInfo.CurrentUICulture);

                // Zero or negative scales are routed into the empty catch, so bad input leaves the
                // zoom unchanged.
                if (scale <= 0)
                    throw new ArgumentOutOfRangeException();

                var convertedScale = (double)ModelToPdfZoomConverter.Converter.Convert(scale, typeof(double), null, null);

                // Clamps to the view's limits; e.g. a typed value below MinContentScale is raised
                // to MinContentScale rather than rejected.
                if (convertedScale < DocumentView.MinContentScale)
                    convertedScale = DocumentView.MinContentScale;

                if (convertedScale > DocumentView.MaxContentScale)
                    convertedScale = DocumentView.MaxContentScale;

                SetScale(convertedScale);
            }
            catch (Exception)
            { }
        }

        private void OnZoomLevelChanged(object sender, SelectionChangedEventArgs e)
        {
            // Fit options are actions, not lasting selections: the index is reset so the same
            // option can be picked again.
            if (SelectedItem == FitWidthItem)
            {
                SetScale(DocumentView.FitPageWidthContentScale);

                // This is a necessary condition because, it could be the case that the 
                // SelectionChanged is called from a set operation in SelectZoomLevel
                if (SelectedIndex != -1)
                    SelectedIndex = -1;

                shouldUpdateTargetProperty = true;
                GetBindingExpression(TextProperty).UpdateTarget();
                return;
            }

            if (SelectedItem == FitPageItem)
            {
                SetScale(DocumentView.FitPageContentScale);

                // This is a necessary condition because, it could be the case that the 
                // SelectionChanged is called from a set operation in SelectZoomLevel
                if (SelectedIndex != -1)
                    SelectedIndex = -1;

                shouldUpdateTargetProperty = true;
                GetBindingExpression(TextProperty).UpdateTarget();

                DocumentView.FitPage();
                return;
            }

            // A normal preset is applied when its text arrives in OnComboboxTextChanged, not here.
            if (SelectedIndex != -1)
            {
                shouldUpdateSourceTextProperty = true;
            }
        }

        private void OnComboboxTextChanged(object sender, TextChangedEventArgs e)
        {
            // The flag is cleared before UpdateSource so the source change does not loop back into
            // this branch.
            if (shouldUpdateSourceTextProperty)
            {
                shouldUpdateSourceTextProperty = false;
                GetBindingExpression(TextProperty).UpdateSource();
                return;
            }

            // If text is empty, we are into the situation where a selection from the combobox has
            // been made, so the combobox gets populated with the selected item.
            // In this case, we need to revert the text displayed in the combobox textbox to the 
            // binding value, otherwise an extra backspace click is required to display the
            // desired output.
            if (string.IsNullOrEmpty(Text) && SelectedIndex == -1 && shouldUpdateTargetProperty)
            {
                shouldUpdateTargetProperty = false;

                var bx = GetBindingExpression(TextProperty);
                bx.UpdateTarget();

                // Now change the ZoomText (TextBox inside the Combo) to the
                // new value which is provided to target (ZoomText property)
                var value = bx.Target.GetValue(TextProperty);
                var textBox = e.OriginalSource as TextBox;
                if (textBox != null)
                    textBox.Text = value.ToString();
            }
        }

        /// <summary>
        /// The control works in view scale; the model stores its own zoom unit, so the value is
        /// converted back before assigning.
        /// </summary>
        void SetScale(double scale)
        {
            scale = (double)ModelToPdfZoomConverter.Converter.ConvertBack(scale, typeof(double), null, null);

            Model.Zoom = scale;
        }

        private void CanExecuteDocumentCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Document commands are only enabled while a document is loaded.
            e.CanExecute = ((PdfDocumentViewModel)DocumentView.DataContext).Document != null;
            e.Handled = true;
        }

        /// <summary>
        /// Selects the preset whose text equals the model zoom plus "%", e.g. zoom 100 matches
        /// "100%"; otherwise shows the bound text.
        /// </summary>
        void SelectZoomLevel()
        {
            // True means no match was found, despite the name.
            var wasItemFound = true;
            for (var index = 0; index < Items.Count; index++)
            {
                if (string.Equals(((ComboBoxItem)Items[index]).Content.ToString(), String.Format("{0}%", Model.Zoom)))
                {
                    SelectedIndex = index;
                    wasItemFound = false;
                    break;
                }
            }

            if (wasItemFound)
            {
                // When a SelectedIndex is set, the underlying ComboBoxItem is selected, but
                // the text left in the TextBox is what the user typed manually. If this .Text is
                // different from the new value of SelectedIndex, the binding is breaked and the
                // remaining textbox text would be visible instead of the item.
                SelectedIndex = -1;

                // Update the text of the textbox
                GetBindingExpression(TextProperty).UpdateTarget();
            }
        }
    }
}
