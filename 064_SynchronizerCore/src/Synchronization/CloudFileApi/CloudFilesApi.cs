/*
 * Wraps the Windows cloud files calls made through CfApiWrapper behind plain methods that log and
 * swallow failures. Start connects the sync root at a path and keeps the returned connection key;
 * Stop disconnects it and clears the key. The placeholder and pin-state writers call
 * CheckConnectionKey first, so before a successful Start they only log a warning and do nothing.
 * The three query methods skip that check and let wrapper exceptions reach the caller. Private
 * switches translate PinState and PinRecurseMode to the CF_ constants and back.
 */
#nullable disable
using System;
using Vanara.PInvoke;
using static Vanara.PInvoke.CldApi;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace Synchronizer.Core.Synchronization.CloudFileApi
{
    /// <summary>
    /// Integrates with the CfApi. Windows.Storage.Provider Namespace https://learn.microsoft.com/en-us/windows/desktop/api/cfapi/
    /// </summary>
    public class CloudFilesApi : ICloudFilesApi
    {
        private readonly CfApiWrapper cfapi;
        private readonly ILogger logger;
        /// <summary>
        /// Null until Start succeeds and again after Stop; a failed connect leaves the previous
        /// value in place.
        /// </summary>
        private CF_CONNECTION_KEY? connectionKey;
        public CloudFilesApi(CfApiWrapper cfapi, ILogger logger)
        {
            this.cfapi = cfapi;
            this.logger = logger;
        }

        public void Start(string path)
        {
            try
            {
                // An existing connection is only logged; the call still connects again and
                // overwrites the stored key.
                if (connectionKey.HasValue)
                {
                    logger.LogWarn("Sync root already connected");
                }
                connectionKey = cfapi.ConnectSyncRoot(path);
            }
            catch (Exception e)
            {
                logger.LogWarn("Initialization failed, couldn't connect sync root:", e);
            }
        }

        public void Stop()
        {
            try
            {
                if (!connectionKey.HasValue)
                {
                    logger.LogWarn("Sync root not connected");
                }
                // When no key is held, reading Value throws InvalidOperationException, which the
                // catch below logs, so Stop on an unconnected root changes nothing.
                cfapi.DisconnectSyncRoot(connectionKey!.Value);
                connectionKey = null;
            }
            catch (Exception e)
            {
                logger.LogWarn("Disconnect failed for", e);
            }
        }

        /// <summary>
        /// Any failure, including a missing connection, is logged and swallowed; callers get no
        /// signal whether the placeholder now exists.
        /// </summary>
        public void CreatePlaceholder(string localPath, DateTime modified, long size, string key, bool isDirectory)
        {
            try
            {
                CheckConnectionKey();
                cfapi.CreatePlaceholderInfo(localPath, modified, size, key, isDirectory);
            }
            catch (Exception e)
            {
                logger.LogWarn($"Cannot create placeholder for {localPath}", e);
            }
        }

        public void ConvertToPlaceholder(string localPath, string fileId, bool isDirectory)
        {
            try
            {
                CheckConnectionKey();
                // An existing placeholder only has its in-sync mark updated with fileId; a plain
                // file or folder is converted instead.
                if (cfapi.TryFindPlaceholderInfo(localPath, isDirectory, out _))
                {
                    cfapi.UpdatePlaceholderMarkInSync(localPath, fileId, isDirectory); // make sure that isdirectory will update to a cloud directory if a cloud file replaced it
                }
                else
                {
                    cfapi.ConvertToPlaceholder(localPath, fileId, isDirectory);
                }
            }
            catch (Exception e)
            {
                logger.LogWarn($"Convert to placeholder failed {localPath}", e);
            }
        }
        /// <summary>
        /// Returns true only when a placeholder was found and marked not in sync; a non-placeholder
        /// path, a missing connection or any exception gives false.
        /// </summary>
        public bool ClearInSyncMark(string localPath, string fileId, bool isDirectory)
        {
            try
            {
                CheckConnectionKey();
                if (cfapi.TryFindPlaceholderInfo(localPath, isDirectory, out _))
                {
                    cfapi.UpdatePlaceholderMarkNotInSync(localPath, fileId, isDirectory);
                    return true;
                }
            }
            catch (Exception e)
            {
                logger.LogWarn($"Convert to placeholder failed {localPath}", e);
            }

            return false;
        }

        public void SetPinState(string localPath, bool isDirectory, PinState pinState, PinRecurseMode pinRecurseMode)
        {
            try
            {
                CheckConnectionKey();
                CF_PIN_STATE cfstate = PinStateToCfPinState(pinState);
                CF_SET_PIN_FLAGS cfflags = PinRecurseModeToCfSetPinFlags(pinRecurseMode);
                cfapi.SetPinState(localPath, isDirectory,
                    cfstate, cfflags);
            }
            catch (Exception ex)
            {
                logger.LogWarn("Cannot set pin state", ex);
            }
        }

        public bool IsPlaceHolderInSync(string localPath, bool isDirectory)
        {
            return cfapi.IsPlaceHolderInSync(localPath, isDirectory);
        }

        public PinState? GetPinState(string localPath, bool isDirectory)
        {
            // Null when the wrapper reports no pin state, otherwise the mapped PinState.
            CF_PIN_STATE? state = cfapi.GetPinState(localPath, isDirectory);
            if (state != null)
            {
                return CfPinStateToPinState(state.Value);
            }

            return null;
        }
        
        /// <summary>
        /// Answers from the wrapper's sparse-file check alone, with no connection check or
        /// placeholder lookup.
        /// </summary>
        public bool IsDehydratedPlaceholder(string localPath)
        {
            return cfapi.IsSparseFile(localPath);
        }

        private CF_PIN_STATE PinStateToCfPinState(PinState state)
        {
            switch (state)
            {
                case PinState.Inherited:
                    return CF_PIN_STATE.CF_PIN_STATE_INHERIT;
                case PinState.AlwaysLocal:
                    return CF_PIN_STATE.CF_PIN_STATE_PINNED;
                case PinState.OnlineOnly:
                    return CF_PIN_STATE.CF_PIN_STATE_UNPINNED;
                case PinState.Unspecified:
                    return CF_PIN_STATE.CF_PIN_STATE_UNSPECIFIED;
                case PinState.Excluded:
                    return CF_PIN_STATE.CF_PIN_STATE_EXCLUDED;
                default:
                    // An out-of-range value is logged and sent to the API as unspecified.
                    logger.LogError($"Undefined enum value detected for {state}");
                    return CF_PIN_STATE.CF_PIN_STATE_UNSPECIFIED;
            }
        }

        private PinState CfPinStateToPinState(CF_PIN_STATE state)
        {
            switch (state)
            {
                case CF_PIN_STATE.CF_PIN_STATE_UNSPECIFIED:
                    return PinState.Unspecified;
                case CF_PIN_STATE.CF_PIN_STATE_PINNED:
                    return PinState.AlwaysLocal;
                case CF_PIN_STATE.CF_PIN_STATE_UNPINNED:
                    return PinState.OnlineOnly;
                case CF_PIN_STATE.CF_PIN_STATE_INHERIT:
                    return PinState.Inherited;
                case CF_PIN_STATE.CF_PIN_STATE_EXCLUDED:
                    return PinState.Excluded;
                default:
                    // An unrecognised state from the API is logged and reported as Inherited,
                    // unlike the unspecified fallback used in the other direction.
                    logger.LogError($"Undefined enum value detected for {state}");
                    return PinState.Inherited;
            }
        }

        private CF_SET_PIN_FLAGS PinRecurseModeToCfSetPinFlags(PinRecurseMode mode)
        {
            switch (mode)
            {
                case PinRecurseMode.NoRecurse:
                    return CF_SET_PIN_FLAGS.CF_SET_PIN_FLAG_NONE;
                case PinRecurseMode.Recurse:
                    return CF_SET_PIN_FLAGS.CF_SET_PIN_FLAG_RECURSE;
                case PinRecurseMode.ChildrenOnly:
                    // The recurse-only flag applies the pin to the directory's contents but not to
                    // the directory itself.
                    return CF_SET_PIN_FLAGS.CF_SET_PIN_FLAG_RECURSE_ONLY;
                default:
                    // Unknown modes fall back to no recursion without logging.
                    return CF_SET_PIN_FLAGS.CF_SET_PIN_FLAG_NONE;
            }
        }

        private void CheckConnectionKey()
        {
            if (!connectionKey.HasValue)
            {
                // Every caller catches this in its own handler, so it ends the operation with a
                // logged warning rather than reaching the caller.
                throw new InvalidOperationException("Connection key is not initialized!");
            }
        }
    }
}
