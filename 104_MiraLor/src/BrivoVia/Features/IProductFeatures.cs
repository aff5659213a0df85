/*
 * Declares read-only access to a product's main feature name, translation feature name, and full
 * feature list.
 */
using System.Collections.Generic;

namespace MiraLor.BrivoVia.Features {
    public interface IProductFeatures {
        string MainFeature { get; }
        string TranslationFeature { get; }

        IEnumerable<string> Features { get; }
    }
}
