/*
 * Exposes the last promotion download time kept in the RenriNia settings, reading it directly and
 * writing it through ChangeSettings.
 */
using System;
using MiraLor;

namespace AutoUpdate.Promotions
{
    public class PromotionsSettings
    {
        public static DateTime LastPromotionDownloadTime
        {
            // The settings are reached dynamically, so the cast is what gives the property its
            // DateTime type.
            get { return (DateTime)RenriNia.Settings.Promotions.LastPromotionDownloadTime; }
            set
            {
                // The callback returns true only when the stored time differs, so assigning an
                // unchanged value reports no change.
                RenriNia.ChangeSettings((dynamic settings) =>
                                                 {
                                                     if ((DateTime)settings.Promotions.LastPromotionDownloadTime != value)
                                                     {
                                                         settings.Promotions.LastPromotionDownloadTime = value;
                                                         return true;
                                                     }
                                                     return false;
                                                 });
            }
        }
    }
}
