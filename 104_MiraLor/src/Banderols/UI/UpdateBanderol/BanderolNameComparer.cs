/*
 * Orders banderol view models for display by their runtime type. A static table, built once, maps
 * each registered type to a priority from 1 to 26 in the order the types are added. Compare looks
 * up the types of both objects and compares those numbers, so lower values come first in an
 * ascending sort. Types missing from the table get priority 0 and so sort ahead of every
 * registered one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiraLor.Banderols.UI.AttentionBanderol;
using MiraLor.Banderols.UI.CrashReloadBanderol;
using MiraLor.Banderols.UI.DefaultAppBanderol;
using MiraLor.Banderols.UI.ExternalLinksBanderol;
using MiraLor.Banderols.UI.ExtendLicenseBanderol;
using MiraLor.Banderols.UI.FileVersionBanderol;
using MiraLor.Banderols.UI.FillAndSignBanderol;
using MiraLor.Banderols.UI.FillFormsBanderol;
using MiraLor.Banderols.UI.FormulaErrorsBanderol;
using MiraLor.Banderols.UI.LicenceLimitBanderol;
using MiraLor.Banderols.UI.LocalizedFunctionsBanderol;
using MiraLor.Banderols.UI.MonetizationWatermarkBanderol;
using MiraLor.Banderols.UI.PossibleDataLossBanderol;
using MiraLor.Banderols.UI.ReadOnlyModeBanderol;
using MiraLor.Banderols.UI.RecognizeTextBanderol;
using MiraLor.Banderols.UI.RestrictionsInfoBanderol;
using MiraLor.Banderols.UI.SignInBanderol;
using MiraLor.Banderols.UI.SingleSignBanderols;
using MiraLor.Banderols.UI.StandaloneTrialBanderols;
using MiraLor.Banderols.UI.TextOnlyBanderol;
using MiraLor.Banderols.UI.TrialBanderol;
using MiraLor.Banderols.UI.ViewModeBanderol;
using MiraLor.Controls.Dialogs.Winback;

namespace MiraLor.Banderols.UI.UpdateBanderol
{
    public class BanderolNameComparer : IComparer
    {
        /// <summary>
        /// Keys are exact types, so a subclass of a registered view model is not found and falls to
        /// priority 0.
        /// </summary>
        protected static Dictionary<Type, int> banderolsOrder;

        static BanderolNameComparer()
        {
            banderolsOrder = new Dictionary<Type, int>();

            // The counter gives each Add the next number: CrashReload gets 1, DefaultApp 2, Trial
            // 3 and Attention 26, so reordering these lines reorders the banderols. Adding the
            // same type twice makes Add throw, which fails type initialization for the whole
            // comparer.
            int priority = 1;
            banderolsOrder.Add(typeof(CrashReloadBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(DefaultAppBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(TrialBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(ViewModeBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(ShareReadOnlyAccessBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(ExtendLicenseBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(WinbackPromoBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(LicenceLimitBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(PossibleDataLossBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(FileVersionBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(ExternalLinksBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(FormulaErrorsBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(LocalizedFunctionsBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(FillFormsBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(ReadOnlyModeBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(RestrictionsInfoBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(RecognizeTextBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(FillAndSignBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(SavedAsReadOnlyBanderoViewModel), priority++);
            banderolsOrder.Add(typeof(SingleSignBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(MonetizationUpgradeBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(SignInBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(PartnerTrialBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(AutoTrialBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(MonetizationPremiumRemoveWatermarkBanderolViewModel), priority++);
            banderolsOrder.Add(typeof(AttentionBanderolViewModel), priority++);
        }

        public int Compare(object o1, object o2)
        {
            // Both arguments must be non-null, because GetType is called on each one.
            var firstPriority = PriorityFor(o1.GetType());
            var secondPriority = PriorityFor(o2.GetType());
            // For example, a TrialBanderolViewModel (3) against a ViewModeBanderolViewModel (4)
            // gives a negative result, so the trial banderol sorts first. Two unregistered types
            // both read 0 and compare as equal.
            return firstPriority.CompareTo(secondPriority);
        }

        private int PriorityFor(Type type)
        {
            if (banderolsOrder.ContainsKey(type))
                return banderolsOrder[type];

            // Zero is below every registered priority, since those start at 1, so unknown
            // banderols lead the order instead of trailing it.
            return 0;
        }
    }
}
