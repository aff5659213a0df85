/*
 * A user control that lists templates in TemplatesListBox, taking its items, item command and list
 * style through dependency properties. When IsHomeScreen is set, size changes on the list or the
 * control run a pass that keeps visible only the leading items that fit the control's width. That
 * pass publishes its result through AllTemplatesDisplayed, which TemplatesContentControl binds to.
 */
namespace MiraLor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Telerik.Windows.Controls;

    public partial class NewFileTemplates : UserControl
    {
        public static readonly DependencyProperty ItemCommandProperty = DependencyProperty.Register(nameof(ItemCommand), typeof(ICommand), typeof(NewFileTemplates), new PropertyMetadata(null));
        /// <summary>
        /// Binds two-way by default, so a binding with no explicit Mode writes changes back to its
        /// source.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(NewFileTemplates), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ListBoxStyleProperty = DependencyProperty.Register("ListBoxStyle", typeof(Style), typeof(NewFileTemplates), new PropertyMetadata(null));
        public static readonly DependencyProperty AllTemplatesDisplayedProperty = DependencyProperty.Register("AllTemplatesDisplayed", typeof(bool), typeof(NewFileTemplates), new PropertyMetadata(false));

        public NewFileTemplates()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A plain property read only in OnApplyTemplate, so it must be set before the template is
        /// applied to have any effect.
        /// </summary>
        public bool IsHomeScreen { get; set; }

        public Style ListBoxStyle
        {
            get => (Style)GetValue(ListBoxStyleProperty);
            set => SetValue(ListBoxStyleProperty, value);
        }

        public ICommand ItemCommand
        {
            get => (ICommand)GetValue(ItemCommandProperty);
            set => SetValue(ItemCommandProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public bool AllTemplatesDisplayed
        {
            get => (bool)GetValue(AllTemplatesDisplayedProperty);
            // Only UpdateTemplatesVisibility writes this, and it stays false until the first size
            // pass.
            private set => SetValue(AllTemplatesDisplayedProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (IsHomeScreen)
            {
                // Removing each handler before adding it keeps a single subscription if the
                // template is applied more than once.
                TemplatesListBox.SizeChanged -= TemplatesViewport_SizeChanged;
                TemplatesListBox.SizeChanged += TemplatesViewport_SizeChanged;
                this.SizeChanged -= TemplatesViewport_SizeChanged;
                this.SizeChanged += TemplatesViewport_SizeChanged;
            }
        }

        private void TemplatesViewport_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateTemplatesVisibility();
        }

        private void UpdateTemplatesVisibility()
        {
            var items = TemplatesListBox.ChildrenOfType<ListBoxItem>();
            var totalWidth = this.ActualWidth;
            double itemsTotalWidth = 0;

            foreach (var item in items)
            {

                // An item collapsed by an earlier pass would measure to zero width, so it is made
                // Hidden first to get its real size.
                item.Visibility = Visibility.Hidden;
                item.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                itemsTotalWidth += item.DesiredSize.Width;

                // Widths accumulate in order: with a 300-wide control and items 120 wide, the
                // first two (240) stay visible and the third (360) and every later item collapse.
                item.Visibility = (itemsTotalWidth <= totalWidth) ?
                                  Visibility.Visible : Visibility.Collapsed;
            }

            // True only if the full sum fits; with no items the sum is 0, so the flag is true.
            AllTemplatesDisplayed = itemsTotalWidth <= totalWidth;
        }
    }
}
