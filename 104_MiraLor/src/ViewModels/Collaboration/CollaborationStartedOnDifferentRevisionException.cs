/*
 * Marker exception that ShowErrorForReason reports as auto-save started on a different version.
 */
namespace MiraLor.ViewModels.Collaboration
{
    using System;

    internal class CollaborationStartedOnDifferentRevisionException : Exception
    {
        public CollaborationStartedOnDifferentRevisionException()
        {
        }
    }
}
