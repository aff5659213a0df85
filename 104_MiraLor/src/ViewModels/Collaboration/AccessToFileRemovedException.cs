/*
 * Marker exception with no data; ShowErrorForReason answers it by calling AccessToFileWasRemoved.
 */
namespace MiraLor.ViewModels.Collaboration
{
    using System;

    public class AccessToFileRemovedException : Exception
    {
        public AccessToFileRemovedException()
        {
        }
    }
}
