using System.Collections.Generic;
using MiraLor.TagManager.Providers.InApps;

namespace PDFEditorApp.InApps
{
    /// <summary>
    /// The desktop edition's products by plan key ("yearly", "oneoff", ...), beside the list that the trial checks read.
    /// </summary>
    public interface IWpfPdfExtraMultiInAppsProvider : IInApps
    {
        IDictionary<string, string> GetInApps();

        string GetDiscountCode();

        string InAppForSubscriptionUpgrade { get; }
    }
}
