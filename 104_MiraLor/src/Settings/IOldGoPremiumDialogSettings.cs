/*
 * Go-premium dialog state: last display time and view count.
 */
using System;

namespace MiraLor.Settings
{
    public interface IOldGoPremiumDialogSettings
    {
        DateTime LastTimeDisplay { get; set; }
        int CountOfViews { get; set; }
    }
}
