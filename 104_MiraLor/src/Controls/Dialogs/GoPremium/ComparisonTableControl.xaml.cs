/*
 * Code-behind for a comparison table control. It exposes two bindable dependency properties: an
 * ICommand, and a bool flag that defaults to false. Their CLR wrappers only call GetValue and
 * SetValue, and the constructor loads the XAML markup.
 */
namespace MiraLor.Controls.Dialogs.GoPremium
{
    /// <summary>
    /// Interaction logic for ComparisonTableControl.xaml
    /// </summary>
    public partial class ComparisonTableControl
    {
        /// <summary>
        /// Registered without metadata, so the command defaults to null and has no change callback.
        /// </summary>
        public static readonly System.Windows.DependencyProperty GoPremiumCommandProperty =
            System.Windows.DependencyProperty.Register(
                nameof(GoPremiumCommand),
                typeof(System.Windows.Input.ICommand),
                typeof(ComparisonTableControl));

        /// <summary>
        /// The default of false holds until a binding or a setter assigns a value.
        /// </summary>
        public static readonly System.Windows.DependencyProperty HasTrialProperty =
            System.Windows.DependencyProperty.Register(
                nameof(HasTrial),
                typeof(bool),
                typeof(ComparisonTableControl),
                new System.Windows.PropertyMetadata(false));

        public ComparisonTableControl()
        {
            InitializeComponent();
        }

        public System.Windows.Input.ICommand GoPremiumCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)GetValue(GoPremiumCommandProperty);
            }
            set
            {
                SetValue(GoPremiumCommandProperty, value);
            }
        }

        /// <summary>
        /// WPF bindings write the value through SetValue directly and skip this setter, so logic
        /// added to the wrapper would not run for bound values.
        /// </summary>
        public bool HasTrial
        {
            get
            {
                return (bool)GetValue(HasTrialProperty);
            }
            set
            {
                SetValue(HasTrialProperty, value);
            }
        }
    }
}
