using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// DropDownButton
    /// </summary>
    public class TitleDropDownButton : RadRibbonDropDownButton
    {
        /// <summary>
        /// Background property for the popup of the dropDown button
        /// </summary>
        public static readonly DependencyProperty PopupBackgroundProperty = DependencyProperty.Register("PopupBackground", typeof(Brush), typeof(TitleDropDownButton));

        /// <summary>
        /// CornerRadius property for the popup of the dropDown button
        /// </summary>
        public static readonly DependencyProperty PopupCornerRadiusProperty = DependencyProperty.Register("PopupCornerRadius", typeof(CornerRadius), typeof(TitleDropDownButton));

        private Grid contentGrid;

        private Popup dropDownPopup;

        /// <summary>
		/// Constructor.
		/// </summary>
		public TitleDropDownButton()
        {
            // Subscribed once here, so the offset is recomputed on every opening, after any width
            // changes.
            this.DropDownOpening += this.FileLocationControlDropDownOpening;
        }

        /// <summary>
        /// Background property for the popup of the dropDown button
        /// </summary>
        public Brush PopupBackground
        {
            get { return (Brush)this.GetValue(PopupBackgroundProperty); }
            set { this.SetValue(PopupBackgroundProperty, value); }
        }

        /// <summary>
        /// CornerRadius property for the popup of the dropDown button
        /// </summary>
        public CornerRadius PopupCornerRadius
        {
            get { return (CornerRadius)this.GetValue(PopupCornerRadiusProperty); }
            set { this.SetValue(PopupCornerRadiusProperty, value); }
        }

        /// <summary>
        /// Applies the template to the button.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Both parts are required. A part of another type makes the cast throw, and a missing
            // part leaves the field null for the opening handler.
            this.contentGrid = (Grid)this.GetTemplateChild("ContentGrid");
            this.dropDownPopup = (Popup)this.GetTemplateChild("DropDownPopup");
        }

        private void FileLocationControlDropDownOpening(object sender, RoutedEventArgs e)
        {
            // Centres the popup under the grid when both share a left edge. With DropDownWidth 200
            // and grid width 80, the offset is -(100 - 40) = -60, moving the popup 60 left.
            this.dropDownPopup.HorizontalOffset = -(this.DropDownWidth / 2 - (this.contentGrid.ActualWidth / 2));
        }
    }
}
