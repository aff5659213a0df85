/*
 * Marker exception; ToggleAutoSave answers it by saving the drive file and reloading with
 * auto-save.
 */
namespace MiraLor.ViewModels.Collaboration
{
    using System;

    internal class CollaborationNotStartedException : Exception
    {
        public CollaborationNotStartedException()
        {
        }
    }
}
