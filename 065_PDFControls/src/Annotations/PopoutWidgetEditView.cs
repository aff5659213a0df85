/*
 * Templated control that edits a form widget's field name and offers a properties button. The name
 * is read from and written to the wrapped WidgetEditView, and a button click raises ShowProperties
 * with that edit view. OnApplyTemplate and the key handlers require the template to supply
 * PropertiesButton and a NameTextBox whose Text is bound.
 */
using PDF;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PDF.Controls.Annotations
{
    public class PopoutWidgetEditView : Control
    {
        public event EventHandler<WidgetEditView> ShowProperties;

        private Button PropertiesButton { get; set; }
        private TextBox NameTextBox { get; set; }
        public WidgetEditView EditView { get; }

        public PopoutWidgetEditView(WidgetEditView editView)
        {
            // The template is looked up under this type's key.
            DefaultStyleKey = typeof(PopoutWidgetEditView);
            EditView = editView;
        }

        internal PDF.WidgetAnnotation Annotation
        {
            get { return EditView.Annotation as PDF.WidgetAnnotation; }
        }

        /// <summary>
        /// Left clicks are marked handled so they are not routed further up.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            e.Handled = true;
        }

        public string FieldName
        {
            get { return EditView.FieldName; }
            set { EditView.FieldName = value; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            PropertiesButton = GetTemplateChild("PropertiesButton") as Button;
            PropertiesButton.Click += PropertiesButton_Click;
            NameTextBox = GetTemplateChild("NameTextBox") as TextBox;
            NameTextBox.PreviewKeyDown += NameTextBox_PreviewKeyDown;
        }

        /// <summary>
        /// Escape reloads the text from the field name, discarding typed changes; Enter writes the
        /// text back to it.
        /// </summary>
        private void NameTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                NameTextBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            }
            if (e.Key == Key.Enter)
            {
                NameTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        private void PropertiesButton_Click(object sender, RoutedEventArgs e)
        {
            ShowProperties?.Invoke(this, EditView);
        }

        #region PopoutView Member

        /// <summary>
        /// Focuses the edit view first, then pushes the current name text to the source so an
        /// unconfirmed edit is kept.
        /// </summary>
        internal void Closing()
        {
            EditView.Focus();
            NameTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        #endregion
    }
}
