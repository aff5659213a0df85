/*
 * Marker exception: ToggleAutoSave offers to remove file protection for it, while
 * ShowErrorForReason shows nothing for it.
 */
namespace MiraLor.ViewModels.Collaboration
{
    using System;

    internal class CollaborationDisabledForProtectedFileException : Exception
    {
        public CollaborationDisabledForProtectedFileException()
        {
        }
    }
}
