/*
 * Holds the outcome of a discovery pass: either a failure status with no data, or Success with the
 * local result and the list of cloud nodes. The two constructors keep status and payload
 * consistent.
 */
using System;
using System.Collections.Generic;
using QuareFen.Core.Contracts.Interfaces;
using Synchronizer.Common;
using Synchronizer.Core.Commands;
using Synchronizer.Core.Data;
using Synchronizer.Core.Enums;
using Synchronizer.Core.Exceptions;
using Synchronizer.Drive;
using Synchronizer.FileSystem;
using Synchronizer.Storage.Contracts;

namespace Synchronizer.Core.Synchronization
{
    public struct DiscoveryResult
    {
        /// <summary>
        /// Rejects Success, so this constructor only yields failure results with null payloads.
        /// </summary>
        public DiscoveryResult(DiscoveryStatus errorStatus)
        {
            if (errorStatus == DiscoveryStatus.Success)
            {
                throw new ArgumentException("Constructor for error result used, but Success status was provided", nameof(errorStatus));
            }

            this.Status = errorStatus;
            this.LocalDiscoveryResult = null;
            this.CloudDiscoveryResult = null;
        }

        /// <summary>
        /// Status is fixed to Success; the arguments are not checked, so a null payload can still
        /// appear here.
        /// </summary>
        public DiscoveryResult(LocalNodesDiscoveryResult localDiscoveryResult, IReadOnlyList<CloudNode> cloudDiscoveryResult)
        {
            this.Status = DiscoveryStatus.Success;
            this.LocalDiscoveryResult = localDiscoveryResult;
            this.CloudDiscoveryResult = cloudDiscoveryResult;
        }

        public DiscoveryStatus Status { get; }

        public LocalNodesDiscoveryResult LocalDiscoveryResult { get; }

        public IReadOnlyList<CloudNode> CloudDiscoveryResult { get; }
    }
}
