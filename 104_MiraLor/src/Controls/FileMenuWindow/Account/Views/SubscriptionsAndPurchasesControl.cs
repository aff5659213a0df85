/*
 * Templated control that exposes one bindable list of PurchaseViewModel entries of mixed subtypes;
 * it adds no other behaviour.
 */
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls.FileMenuWindow.Account.Views
{
    public class SubscriptionsAndPurchasesControl : Control
    {
        /// <summary>
        /// Defaults to null, so nothing is listed until a collection is bound.
        /// </summary>
        public static readonly DependencyProperty SubscriptionsAndPurchasesProperty =
            DependencyProperty.Register(
                nameof(SubscriptionsAndPurchases),
                typeof(IEnumerable<PurchaseViewModel>),
                typeof(SubscriptionsAndPurchasesControl),
                new PropertyMetadata(null));

        public IEnumerable<PurchaseViewModel> SubscriptionsAndPurchases
        {
            get { return (IEnumerable<PurchaseViewModel>)GetValue(SubscriptionsAndPurchasesProperty); }
            set { SetValue(SubscriptionsAndPurchasesProperty, value); }
        }
    }
}
