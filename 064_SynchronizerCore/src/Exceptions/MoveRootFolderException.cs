/*
 * Exception for a failed root-folder move. The message is always the text of FailReason, so no
 * free-form message is accepted; an inner exception and a HasRemoveCopyFailed flag can be
 * attached.
 */
using Synchronizer.Core.Enums;
using System;

namespace Synchronizer.Core.Exceptions
{
    public class MoveRootFolderException : Exception
    {
        public MoveRootFolderException(MoveFailReason failReason) : base(failReason.ToString())
        {
            this.FailReason = failReason;
        }


        public MoveRootFolderException(MoveFailReason failReason, Exception innerException) : base(
            failReason.ToString(), innerException)
        {
            this.FailReason = failReason;
        }


        /// <summary>
        /// HasRemoveCopyFailed is set only by the two overloads that take it. It stays false in the
        /// other constructors.
        /// </summary>
        public MoveRootFolderException(MoveFailReason failReason, bool hasRemoveCopyFailed) : base(failReason.ToString())
        {
            this.FailReason = failReason;
            this.HasRemoveCopyFailed = hasRemoveCopyFailed;
        }


        public MoveRootFolderException(MoveFailReason failReason, bool hasRemoveCopyFailed, Exception innerException) : base(
            failReason.ToString(), innerException)
        {
            this.FailReason = failReason;
            this.HasRemoveCopyFailed = hasRemoveCopyFailed;
        }


        public MoveFailReason FailReason { get; }


        public bool HasRemoveCopyFailed { get; }
    }
}
