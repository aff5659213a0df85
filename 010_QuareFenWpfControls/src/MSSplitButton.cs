/*
 * Extends the Fluent ribbon SplitButton with styling dependency properties: drop-down width,
 * corner radii for its two parts, a triangle template and a hidden-versus-collapsed flag. Its
 * default style is looked up under its own type. Once the template is applied, it finds the main
 * toggle button and the drop-down border by part name and gives each an automation id. Its
 * automation peer reports just those two parts as children, so UI automation sees the main button
 * and the drop-down as separate elements. Before OnApplyTemplate runs, both parts are null and the
 * peer reports no children.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Fluent;
using Fluent.Automation.Peers;

namespace QuareFen.Wpf.Controls
{
    public class MSSplitButton : SplitButton
    {
        public static readonly DependencyProperty DropDownWidthProperty = DependencyProperty.Register("DropDownWidth", typeof(double), typeof(MSSplitButton), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty ButtonPartCornerRadiusProperty = DependencyProperty.Register("ButtonPartCornerRadius", typeof(CornerRadius), typeof(MSSplitButton), new PropertyMetadata(new CornerRadius(0)));
        public static readonly DependencyProperty TrianglePartTemplateProperty = DependencyProperty.Register("TrianglePartTemplate", typeof(DataTemplate), typeof(MSSplitButton), new PropertyMetadata(null));
        public static readonly DependencyProperty TrianglePartCornerRadiusProperty = DependencyProperty.Register("TrianglePartCornerRadius", typeof(CornerRadius), typeof(MSSplitButton), new PropertyMetadata(new CornerRadius(0)));
        public static readonly DependencyProperty TriangleHiddenInsteadOfCollapseProperty = DependencyProperty.Register("TriangleHiddenInsteadOfCollapse", typeof(bool), typeof(MSSplitButton), new PropertyMetadata(false));

        static MSSplitButton()
        {
            // Makes WPF look for a style keyed by MSSplitButton rather than the inherited
            // SplitButton style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MSSplitButton), new FrameworkPropertyMetadata(typeof(MSSplitButton)));
            // The metadata has no default value, so by default no focus visual style is drawn.
            FocusVisualStyleProperty.OverrideMetadata(typeof(MSSplitButton), new FrameworkPropertyMetadata());
        }

        public MSSplitButton()
        {
            // Set as a local value, so a style setter cannot turn it back on.
            this.CanAddToQuickAccessToolBar = false;
        }

        /// <summary>
        /// Gets or sets the corner radius of ButtonPart
        /// </summary>
        public CornerRadius ButtonPartCornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(ButtonPartCornerRadiusProperty);
            }

            set
            {
                SetValue(ButtonPartCornerRadiusProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets corner radius of TrianglePart
        /// </summary>
        public CornerRadius TrianglePartCornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(TrianglePartCornerRadiusProperty);
            }

            set
            {
                SetValue(TrianglePartCornerRadiusProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the width of the dropdown and overflow popups.
        /// </summary>
        public double DropDownWidth
        {
            get { return (double)GetValue(DropDownWidthProperty); }
            set { SetValue(DropDownWidthProperty, value); }
        }

        public bool TriangleHiddenInsteadOfCollapse
        {
            get
            {
                return (bool)this.GetValue(TriangleHiddenInsteadOfCollapseProperty);
            }

            set
            {
                this.SetValue(TriangleHiddenInsteadOfCollapseProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the data template of the triangle part.
        /// </summary>
        public DataTemplate TrianglePartTemplate
        {
            get { return (DataTemplate)GetValue(TrianglePartTemplateProperty); }
            set { SetValue(TrianglePartTemplateProperty, value); }
        }

        /// <summary>
        /// Stays null until a template is applied, or if the template has no PART_Button of this
        /// type.
        /// </summary>
        internal ToggleButton ButtonPart { get; private set; }

        internal Border DropDownButtonBorder { get; private set; }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as-casts give null instead of throwing when a part is missing or of another
            // type, and the checks below rely on that.
            this.ButtonPart = GetTemplateChild("PART_Button") as ToggleButton;
            this.DropDownButtonBorder = GetTemplateChild("PART_ButtonBorder") as Border;

            if (this.ButtonPart != null)
            {
                // These ids are set again each time the template is applied.
                System.Windows.Automation.AutomationProperties.SetAutomationId(this.ButtonPart, "MainButton");
            }

            if (this.DropDownButtonBorder != null)
            {
                System.Windows.Automation.AutomationProperties.SetAutomationId(this.DropDownButtonBorder, "DropDownButton");
            }
        }

        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new MSSplitButtonAutomationPeer(this);
        }
    }

    internal class MSSplitButtonAutomationPeer : Fluent.Automation.Peers.RibbonSplitButtonAutomationPeer
    {
        public MSSplitButtonAutomationPeer(MSSplitButton owner)
            : base(owner)
        {
            // Kept with its specific type so GetChildrenCore can reach the internal part
            // properties.
            this.SplitButtonOnwer = owner;
        }

        private MSSplitButton SplitButtonOnwer { get; }

        /// <summary>
        /// Replaces the inherited children with only these two parts, button first. Any other
        /// content in the template is not exposed.
        /// </summary>
        protected override System.Collections.Generic.List<AutomationPeer> GetChildrenCore()
        {
            var result = new System.Collections.Generic.List<AutomationPeer>();

            if (this.SplitButtonOnwer.ButtonPart != null)
            {
                var peer = CreatePeerForElement(this.SplitButtonOnwer.ButtonPart);
                result.Add(peer);
            }

            if (this.SplitButtonOnwer.DropDownButtonBorder != null)
            {
                // This peer is built new on every call, unlike the button's peer, which comes from
                // CreatePeerForElement.
                var peer = new FrameworkElementAutomationPeer(this.SplitButtonOnwer.DropDownButtonBorder);
                result.Add(peer);
            }

            return result;
        }
    }
}
