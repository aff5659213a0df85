/*
 * Promotions state: the time promotions were last downloaded.
 */
using System;

namespace MiraLor.Settings
{
    public interface IOldPromotionsSettings
    {
        DateTime LastPromotionDownloadTime { get; set; }
    }
}
