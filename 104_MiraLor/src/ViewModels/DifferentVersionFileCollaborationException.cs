/*
 * An exception for a file collaboration whose file version differs. It carries the account and
 * file key, either from a collaboration that was started or from strings passed in directly.
 */
using System;

namespace MiraLor.ViewModels
{
    class DifferentVersionFileCollaborationException : Exception
    {
        public readonly Collaboration.ICollaborationViewModel StartedCollaboration;
        private readonly string account;
        private readonly string fileKey;

        public DifferentVersionFileCollaborationException(string account, string fileKey) : this((Collaboration.ICollaborationViewModel)null)
        {
            this.account = account;
            this.fileKey = fileKey;
        }

        public DifferentVersionFileCollaborationException(Collaboration.ICollaborationViewModel startedCollaboration)
        {
            this.StartedCollaboration = startedCollaboration;
        }

        /// <summary>
        /// The started collaboration's values come first. The account-and-key constructor chains
        /// with a null collaboration, so these properties fall back to the stored strings.
        /// </summary>
        public string AccountId => this.StartedCollaboration?.AccountId ?? this.account;
        public string FileKey => this.StartedCollaboration?.FileKey ?? this.fileKey;
    }
}
