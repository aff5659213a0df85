#nullable enable

namespace MiraLor.BrivoVia.Features
{
    using System.Collections.Generic;

    /// <summary>
    /// Exposes the features relevant for this product
    /// </summary>
    public interface IProductRelevantFeatures
    {
        /// <summary>
        /// All the features that grant entitlement through the Elranex Connect services
        /// </summary>
        IEnumerable<string> Features { get; }

        /// <summary>
        /// The main features, that unlock the most important functionality in the application
        /// </summary>
        IEnumerable<string> MainFeatures { get; }
    }
}
