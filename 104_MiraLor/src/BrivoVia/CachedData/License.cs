/*
 * Serializable license tier for cached data; explicit values fix the stored numbers.
 */
using System;

namespace MiraLor.BrivoVia.CachedData
{
    [Serializable]
    public enum License
    {
        Free = 0,
        Premium = 1,
    }
}
