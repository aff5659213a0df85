/*
 * WPF user control that exposes nine dependency properties for its XAML to bind to and show one
 * subscription price: discount and intro-price flags, several price and discount strings, an
 * integer intro discount, and a billing period. Each property is registered once for the type, and
 * its CLR wrapper only forwards to GetValue or SetValue. XAML bindings and styles call SetValue
 * directly, so any logic added to a wrapper setter would not run for bound values. A change
 * handler must instead go into the PropertyMetadata of the registration.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Constants.Monetization;

namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    /// <summary>
    /// Interaction logic for DraraTorSubscriptionPriceInfoControl.xaml
    /// </summary>
    public partial class DraraTorSubscriptionPriceInfoControl : UserControl
    {
        /// <summary>
        /// Identifies the HasDiscount dependency property.
        /// </summary>
        public static readonly DependencyProperty HasDiscountProperty =
            DependencyProperty.Register("HasDiscount", typeof(bool),
                typeof(DraraTorSubscriptionPriceInfoControl), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the PricePerMonth dependency property.
        /// </summary>
        public static readonly DependencyProperty PricePerMonthProperty =
            DependencyProperty.Register("PricePerMonth", typeof(string),
                typeof(DraraTorSubscriptionPriceInfoControl));

        /// <summary>
        /// Identifies the Discount dependency property.
        /// </summary>
        public static readonly DependencyProperty DiscountProperty =
            DependencyProperty.Register("Discount", typeof(string),
                typeof(DraraTorSubscriptionPriceInfoControl));

        /// <summary>
        /// Identifies the PricePerMonthFormatted dependency property.
        /// </summary>
        public static readonly DependencyProperty PricePerMonthFormattedProperty =
            DependencyProperty.Register("PricePerMonthFormatted", typeof(string),
                typeof(DraraTorSubscriptionPriceInfoControl));

        /// <summary>
        /// Identifies the HasIntroPrice dependency property.
        /// </summary>
        public static readonly DependencyProperty HasIntroPriceProperty =
            DependencyProperty.Register("HasIntroPrice", typeof(bool),
                typeof(DraraTorSubscriptionPriceInfoControl), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the FullPrice dependency property.
        /// </summary>
        public static readonly DependencyProperty FullPriceProperty =
            DependencyProperty.Register("FullPrice", typeof(string),
                typeof(DraraTorSubscriptionPriceInfoControl));

        /// <summary>
        /// Identifies the IntroPriceDiscount dependency property.
        /// </summary>
        public static readonly DependencyProperty IntroPriceDiscountProperty =
            DependencyProperty.Register("IntroPriceDiscount", typeof(int),
                typeof(DraraTorSubscriptionPriceInfoControl));

        /// <summary>
        /// Identifies the PriceFormatted dependency property.
        /// </summary>
        public static readonly DependencyProperty PriceFormattedProperty =
            DependencyProperty.Register("PriceFormatted", typeof(string),
                typeof(DraraTorSubscriptionPriceInfoControl));

        /// <summary>
        /// Defaults to the zero value of BillingPeriodUnit, so an unbound control reports that enum
        /// member rather than null.
        /// </summary>
        public static readonly DependencyProperty BillingPeriodProperty =
            DependencyProperty.Register("BillingPeriod", typeof(BillingPeriodUnit),
                typeof(DraraTorSubscriptionPriceInfoControl), new PropertyMetadata(default(BillingPeriodUnit)));

        /// <summary>
        /// InitializeComponent loads the XAML and creates its named elements, so code that touches
        /// those elements must come after this call.
        /// </summary>
        public DraraTorSubscriptionPriceInfoControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered with a metadata default of false, so the cast to bool never sees null, even
        /// before a binding supplies a value.
        /// </summary>
        public bool HasDiscount
        {
            get { return (bool)GetValue(HasDiscountProperty); }
            set { SetValue(HasDiscountProperty, value); }
        }

        /// <summary>
        /// Registered without a default, so this returns null until a binding or caller sets it;
        /// the same holds for the other string properties here.
        /// </summary>
        public string PricePerMonth
        {
            get { return (string)GetValue(PricePerMonthProperty); }
            set { SetValue(PricePerMonthProperty, value); }
        }

        public string Discount
        {
            get { return (string)GetValue(DiscountProperty); }
            set { SetValue(DiscountProperty, value); }
        }

        public string PricePerMonthFormatted
        {
            get { return (string)GetValue(PricePerMonthFormattedProperty); }
            set { SetValue(PricePerMonthFormattedProperty, value); }
        }

        public bool HasIntroPrice
        {
            get { return (bool)GetValue(HasIntroPriceProperty); }
            set { SetValue(HasIntroPriceProperty, value); }
        }

        public string FullPrice
        {
            get { return (string)GetValue(FullPriceProperty); }
            set { SetValue(FullPriceProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so WPF gives this value type the default 0, and the int
        /// cast is valid from the start.
        /// </summary>
        public int IntroPriceDiscount
        {
            get { return (int)GetValue(IntroPriceDiscountProperty); }
            set { SetValue(IntroPriceDiscountProperty, value); }
        }

        public string PriceFormatted
        {
            get { return (string)GetValue(PriceFormattedProperty); }
            set { SetValue(PriceFormattedProperty, value); }
        }

        /// <summary>
        /// The cast is valid before the property is set because of the default given in its
        /// registration.
        /// </summary>
        public BillingPeriodUnit BillingPeriod
        {
            get { return (BillingPeriodUnit)GetValue(BillingPeriodProperty); }
            set { SetValue(BillingPeriodProperty, value); }
        }
    }
}
