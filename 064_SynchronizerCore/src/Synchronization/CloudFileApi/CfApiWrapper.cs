/*
 * Wraps the Windows Cloud Files API so the rest of the sync code can treat local paths as cloud
 * placeholders. ConnectSyncRoot registers callbacks for a sync root and returns the connection
 * key, which DisconnectSyncRoot later consumes. Placeholders are created, converted, dehydrated or
 * re-marked in or out of sync. TryFindPlaceholderInfo reads a placeholder's basic info, and most
 * other members rely on it to check state or read the pin state. Each native call opens the path
 * first: directories through an oplock handle and files through a plain handle, and that handle is
 * disposed as soon as the call returns.
 */
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.IO;
using System.Runtime.InteropServices;
using Synchronizer.FileSystem;
using Vanara.Extensions;
using Vanara.InteropServices;
using Vanara.PInvoke;
using static Vanara.PInvoke.CldApi;
using static Vanara.PInvoke.Kernel32;

namespace Synchronizer.Core.Synchronization.CloudFileApi
{
    public class CfApiWrapper
    {
        /// <summary>
        /// Supplies the existence checks and file info used before native calls. It is the only
        /// route to the file system besides the native API.
        /// </summary>
        readonly IFileSystemFacade facade;
        readonly ILogger logger;

        /// <summary>
        /// Kept in a field so the registration array and its callback delegates stay referenced
        /// after CfConnectSyncRoot returns. It is replaced on every connect.
        /// </summary>
        CF_CALLBACK_REGISTRATION[] _callbackMappings;

        public CfApiWrapper(IFileSystemFacade facade, ILogger logger)
        {
            this.facade = facade;
            this.logger = logger;
        }

        /// <summary>
        /// Registers six callback types and ends the list with the END sentinel, which the native
        /// API uses to find where the array stops. The two flags ask the platform to include
        /// process info and the full file path in each callback's info. A failing HRESULT throws,
        /// so a returned key always belongs to a live connection.
        /// </summary>
        public CF_CONNECTION_KEY ConnectSyncRoot(string path)
        {
            _callbackMappings =
            [
                new CF_CALLBACK_REGISTRATION
                {
                    Callback = FETCH_PLACEHOLDERS,
                    Type = CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_FETCH_PLACEHOLDERS
                },
                new CF_CALLBACK_REGISTRATION
                {
                    Callback = CANCEL_FETCH_PLACEHOLDERS,
                    Type = CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_CANCEL_FETCH_PLACEHOLDERS
                },
                new CF_CALLBACK_REGISTRATION
                {
                    Callback = FETCH_DATA,
                    Type = CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_FETCH_DATA
                },
                new CF_CALLBACK_REGISTRATION
                {
                    Callback = CANCEL_FETCH_DATA,
                    Type = CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_CANCEL_FETCH_DATA
                },
                new CF_CALLBACK_REGISTRATION
                {
                    Callback = NOTIFY_FILE_OPEN_COMPLETION,
                    Type = CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_FILE_OPEN_COMPLETION
                },
                new CF_CALLBACK_REGISTRATION
                {
                    Callback = NOTIFY_FILE_CLOSE_COMPLETION,
                    Type = CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_FILE_CLOSE_COMPLETION
                },
                CF_CALLBACK_REGISTRATION.CF_CALLBACK_REGISTRATION_END
            ];

            HRESULT result = CldApi.CfConnectSyncRoot(path, _callbackMappings, IntPtr.Zero, CF_CONNECT_FLAGS.CF_CONNECT_FLAG_REQUIRE_PROCESS_INFO | CF_CONNECT_FLAGS.CF_CONNECT_FLAG_REQUIRE_FULL_FILE_PATH, out CF_CONNECTION_KEY connectionKey);

            result.ThrowIfFailed();

            return connectionKey;
        }

        /// <summary>
        /// Expects a key returned by ConnectSyncRoot. A failing HRESULT throws instead of being
        /// logged.
        /// </summary>
        public void DisconnectSyncRoot(CF_CONNECTION_KEY connectionKey)
        {
            CldApi.CfDisconnectSyncRoot(connectionKey).ThrowIfFailed();
        }

        /// <summary>
        /// Creates a placeholder named by the last path segment inside its parent folder. A default
        /// modTime only logs a warning and returns without creating anything, so callers get no
        /// exception for it. fileId must be non-empty, because fileId[0] is indexed to size the
        /// identity.
        /// </summary>
        public void CreatePlaceholderInfo(string path, DateTime modTime, long size, string fileId, bool isDirectory)
        {
            if (modTime == default)
            {
                logger.LogWarn($"Could not update metadata due to invalid modification time for {path}: {modTime}");
                return;
            }

            string folder = Path.GetDirectoryName(path);
            string fileName = Path.GetFileName(path);

            // FileIdentity is unmanaged memory allocated here and freed right after
            // CfCreatePlaceholders, whether or not that call succeeds. Directories also get
            // DISABLE_ON_DEMAND_POPULATION so their contents are not filled in on demand.
            var placeholderInfo = new CF_PLACEHOLDER_CREATE_INFO
            {
                FileIdentity = Marshal.StringToCoTaskMemUni(fileId),
                FileIdentityLength = (uint)(fileId.Length * Marshal.SizeOf(fileId[0])),
                RelativeFileName = fileName,
                Flags = isDirectory ? CF_PLACEHOLDER_CREATE_FLAGS.CF_PLACEHOLDER_CREATE_FLAG_MARK_IN_SYNC | CF_PLACEHOLDER_CREATE_FLAGS.CF_PLACEHOLDER_CREATE_FLAG_DISABLE_ON_DEMAND_POPULATION : CF_PLACEHOLDER_CREATE_FLAGS.CF_PLACEHOLDER_CREATE_FLAG_MARK_IN_SYNC
            };

            // Directories always carry size 0 and the directory attribute, whatever size was
            // passed in.
            long fileSize = isDirectory ? 0 : size;
            FileFlagsAndAttributes fileFlagsAndAttributes = isDirectory ? FileFlagsAndAttributes.FILE_ATTRIBUTE_DIRECTORY : FileFlagsAndAttributes.FILE_ATTRIBUTE_NORMAL;

            CF_FS_METADATA fsMetadata = CreateMetadata(modTime, fileSize, fileFlagsAndAttributes);

            placeholderInfo.FsMetadata = fsMetadata;

            var placeholderInfoArray = new CF_PLACEHOLDER_CREATE_INFO[] { placeholderInfo };

            // Exactly one entry is submitted, so the count is 1. The processed-entry count is
            // discarded.
            HRESULT result = CldApi.CfCreatePlaceholders(folder, placeholderInfoArray, 1, CF_CREATE_FLAGS.CF_CREATE_FLAG_NONE, out var _);
            Marshal.FreeCoTaskMem(placeholderInfo.FileIdentity);
            if (!result.Succeeded)
            {
                logger.LogWarn($"Couldn't create placeholder info for {path}");
            }
            // The warning is logged first, then a failure is raised as an exception, so pin
            // inheritance below runs only after a successful create.
            result.ThrowIfFailed();

            // Set the default pin state inherited from the parent folder
            var parentPath = Path.GetDirectoryName(path);
            // The parent is always queried as a directory. If it is not a placeholder, no pin
            // state is set and the new item keeps whatever the platform gave it.
            var found = TryFindPlaceholderInfo(parentPath, true, out var parentDirInfo);
            if (found)
            {
                // A pinned parent passes PINNED down explicitly, and any other parent state
                // becomes INHERIT. For example, an unpinned parent yields INHERIT, not UNPINNED. A
                // failure here is only logged.
                var defaultInheritPinState = parentDirInfo.PinState == CF_PIN_STATE.CF_PIN_STATE_PINNED ? CF_PIN_STATE.CF_PIN_STATE_PINNED : CF_PIN_STATE.CF_PIN_STATE_INHERIT;
                var pinSet = SetPinState(path, isDirectory, defaultInheritPinState, CF_SET_PIN_FLAGS.CF_SET_PIN_FLAG_NONE);
                if (!pinSet)
                {
                    logger.LogWarn($"Couldn't set the default inherit pin state");
                }
            }
        }

        /// <summary>
        /// Reports failure as false with a logged warning instead of throwing. Callers such as
        /// UpdatePlaceholderState may ignore the result. The handle lives only for the duration of
        /// the native call.
        /// </summary>
        public bool SetPinState(string path, bool isDirectory, CF_PIN_STATE state, CF_SET_PIN_FLAGS mode)
        {
            HRESULT result;

            if (isDirectory)
            {
                // Required for directories
                using SafeOpenWithOplock handle = new(path);
                result = CldApi.CfSetPinState(handle.Win32Handle, state, mode);
            }
            else
            {
                using SafeOpen handle = new(path);
                result = CldApi.CfSetPinState(handle.Win32Handle, state, mode);
            }
            if (!result.Succeeded)
            {
                logger.LogWarn($"Couldn't set pin state {state} for {path} with recurse mode {mode}", result.GetException());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Frees local data for the byte range 0 to size and marks the item in sync. An existing
        /// placeholder is updated in place, and any other item is converted with the DEHYDRATE
        /// flag. Either path throws on failure after logging a warning.
        /// </summary>
        public void DehydratePlaceholder(string path, long size, string fileId, bool isDirectory)
        {
            var found = TryFindPlaceholderInfo(path, isDirectory, out var placeholderInfo);

            // The identity length is computed from the string itself, and the pointer comes from
            // pinning that same string. fixed keeps the string from moving while the native call
            // reads it.
            var fileIdCount = (uint)(fileId.Length * Marshal.SizeOf(fileId[0]));
            long usn = 0;
            HRESULT result;

            unsafe
            {
                fixed (void* fileIdPointer = fileId)
                {
                    if (found)
                    {
                        // A single range starting at offset 0 with the caller's size. For example,
                        // size 4096 dehydrates bytes 0 through 4095.
                        CF_FILE_RANGE[] fileRangesToDehydrate =
                        [
                            new CF_FILE_RANGE
                            {
                                StartingOffset = 0,
                                Length = size
                            }
                        ];

                        // A zeroed metadata struct is passed, so this update carries no new
                        // timestamps or size.
                        var fs_metadata = default(CF_FS_METADATA);

                        if (isDirectory)
                        {
                            // Required for directories
                            using SafeOpenWithOplock handle = new(path);
                            result = CldApi.CfUpdatePlaceholder(handle.Win32Handle, ref fs_metadata, (IntPtr)fileIdPointer, fileIdCount, fileRangesToDehydrate, 1, CF_UPDATE_FLAGS.CF_UPDATE_FLAG_DEHYDRATE | CF_UPDATE_FLAGS.CF_UPDATE_FLAG_MARK_IN_SYNC, ref usn);
                        }
                        else
                        {
                            using SafeOpen handle = new(path);
                            result = CldApi.CfUpdatePlaceholder(handle.Win32Handle, ref fs_metadata, (IntPtr)fileIdPointer, fileIdCount, fileRangesToDehydrate, 1, CF_UPDATE_FLAGS.CF_UPDATE_FLAG_DEHYDRATE | CF_UPDATE_FLAGS.CF_UPDATE_FLAG_MARK_IN_SYNC, ref usn);
                        }

                        if (!result.Succeeded)
                        {
                            logger.LogWarn($"Couldn't update placeholder info {path}");
                        }
                    }
                    else
                    {
                        if (isDirectory)
                        {
                            // Required for directories
                            using SafeOpenWithOplock handle = new(path);
                            result = CldApi.CfConvertToPlaceholder(handle.Win32Handle, (IntPtr)fileIdPointer, fileIdCount, CF_CONVERT_FLAGS.CF_CONVERT_FLAG_MARK_IN_SYNC | CF_CONVERT_FLAGS.CF_CONVERT_FLAG_DEHYDRATE, out usn);
                        }
                        else
                        {
                            using SafeOpen handle = new(path);
                            result = CldApi.CfConvertToPlaceholder(handle.Win32Handle, (IntPtr)fileIdPointer, fileIdCount, CF_CONVERT_FLAGS.CF_CONVERT_FLAG_MARK_IN_SYNC | CF_CONVERT_FLAGS.CF_CONVERT_FLAG_DEHYDRATE, out usn);
                        }

                        if (!result.Succeeded)
                        {
                            logger.LogWarn($"Couldn't convert to placeholder {path}");
                        }
                    }

                    // Runs for both branches, so the found and not-found paths surface a failed
                    // HRESULT the same way.
                    result.ThrowIfFailed();
                }
            }
        }

        /// <summary>
        /// Returns false without throwing when the path does not exist, when the native call fails,
        /// or when any exception is raised (the exception is logged). A plain failed HRESULT
        /// returns false silently. isDirectory only chooses how the handle is opened.
        /// </summary>
        public bool TryFindPlaceholderInfo(string path, bool isDirectory, out CF_PLACEHOLDER_BASIC_INFO info)
        {
            if (facade.FileOrDirectoryExists(path))
            {
                try
                {
                    // The basic info struct is followed by a variable-length identity blob. The
                    // extra 1024 bytes give it room, so the buffer is the struct size plus 1024.
                    var extraBytesSize = 1024;
                    var basicInfoSize = Marshal.SizeOf(typeof(CF_PLACEHOLDER_BASIC_INFO));
                    var structSize = basicInfoSize + extraBytesSize;

                    using var structPointer = new SafeAllocCoTaskMem((int)structSize);
                    HRESULT result;
                    uint returnedLength;
                    if (isDirectory)
                    {
                        // Required for directories
                        using SafeOpenWithOplock handle = new(path);
                        result = CldApi.CfGetPlaceholderInfo(handle.Win32Handle, CF_PLACEHOLDER_INFO_CLASS.CF_PLACEHOLDER_INFO_BASIC, structPointer, (uint)structSize, out returnedLength);
                    }
                    else
                    {
                        using SafeOpen handle = new(path);
                        result = CldApi.CfGetPlaceholderInfo(handle.Win32Handle, CF_PLACEHOLDER_INFO_CLASS.CF_PLACEHOLDER_INFO_BASIC, structPointer, (uint)structSize, out returnedLength);
                    }

                    if (result.Succeeded)
                    {
                        // A zero length is only logged. The struct is still read from the buffer
                        // and reported as found.
                        if (returnedLength == 0)
                            logger.LogWarn("returnedLength is 0");
                        info = Marshal.PtrToStructure<CF_PLACEHOLDER_BASIC_INFO>(structPointer);
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    logger.LogWarn($"Failed to find placeholder info for {path}", ex);
                }
            }

            info = default;
            return false;
        }

        /// <summary>
        /// Converts an existing file or directory into a placeholder marked in sync, without the
        /// DEHYDRATE flag, so local content is left in place. Throws after logging if the
        /// conversion fails.
        /// </summary>
        public void ConvertToPlaceholder(string path, string fileId, bool isDirectory)
        {
            var fileIdCount = (uint)(fileId.Length * Marshal.SizeOf(fileId[0]));
            long usn = 0;
            HRESULT result;

            unsafe
            {
                fixed (void* inputFileIdentity = fileId)
                {
                    if (isDirectory)
                    {
                        // Required for directories
                        using SafeOpenWithOplock handle = new(path);
                        result = CldApi.CfConvertToPlaceholder(handle.Win32Handle, (IntPtr)inputFileIdentity, fileIdCount, CF_CONVERT_FLAGS.CF_CONVERT_FLAG_MARK_IN_SYNC, out usn);
                    }
                    else
                    {
                        using SafeOpen handle = new(path);
                        result = CldApi.CfConvertToPlaceholder(handle.Win32Handle, (IntPtr)inputFileIdentity, fileIdCount, CF_CONVERT_FLAGS.CF_CONVERT_FLAG_MARK_IN_SYNC, out usn);
                    }

                    if (!result.Succeeded)
                    {
                        logger.LogWarn($"Couldn't convert to placeholder{path}");
                    }
                    result.ThrowIfFailed();
                }
            }
        }

        /// <summary>
        /// Passes onlyBasic true, so no modification time or size is needed and the zeroed metadata
        /// leaves timestamps alone. Only the in-sync flag and the identity are sent.
        /// </summary>
        public void UpdatePlaceholderMarkInSync(string path, string fileId, bool isDirectory)
        {
            UpdatePlaceholderState(path, default, default, fileId, true, isDirectory: isDirectory, CF_UPDATE_FLAGS.CF_UPDATE_FLAG_MARK_IN_SYNC);
        }

        /// <summary>
        /// Same path as UpdatePlaceholderMarkInSync but clears the in-sync flag.
        /// </summary>
        public void UpdatePlaceholderMarkNotInSync(string path, string fileId, bool isDirectory)
        {
            UpdatePlaceholderState(path, default, default, fileId, true, isDirectory: isDirectory, CF_UPDATE_FLAGS.CF_UPDATE_FLAG_CLEAR_IN_SYNC);
        }

        /// <summary>
        /// Any item that cannot be read as a placeholder, including a missing path, counts as not
        /// in sync.
        /// </summary>
        public bool IsPlaceHolderInSync(string path, bool isDirectory)
        {
            bool found = TryFindPlaceholderInfo(path, isDirectory, out var placeholderInfo);
            if (found)
            {
                return placeholderInfo.InSyncState == CF_IN_SYNC_STATE.CF_IN_SYNC_STATE_IN_SYNC;
            }

            return false;
        }

        /// <summary>
        /// Checks only the sparse attribute on the local file info. A missing file gives false.
        /// </summary>
        public bool IsSparseFile(string localPath)
        {
            var pathInfo = facade.GetFileInfo(localPath);
            return pathInfo.Exists && pathInfo.Attributes.HasFlag(FileAttributes.SparseFile);
        }

        /// <summary>
        /// Returns null, with a warning, when the path is missing or has no readable placeholder
        /// info. Callers must therefore tell "not found" apart from a real pin state.
        /// </summary>
        public CF_PIN_STATE? GetPinState(string path, bool isDirectory)
        {
            bool found = TryFindPlaceholderInfo(path, isDirectory, out var placeholderInfo);
            if (found)
            {
                return placeholderInfo.PinState;
            }

            logger.LogWarn($"Couldn't find pin state for file {path}");

            return null;
        }

        /// <summary>
        /// When onlyBasic is false, a default modified time throws before anything is touched. In
        /// every case, the item must already be a placeholder or this throws.
        /// </summary>
        unsafe void UpdatePlaceholderState(string path, DateTime modified, long size, string fileId, bool onlyBasic, bool isDirectory, CF_UPDATE_FLAGS updateFlags)
        {
            if (!onlyBasic)
            {
                if (modified == default)
                    throw new InvalidOperationException($"Could not update metadata due to invalid modification time for {path} {modified}");
            }

            if (!TryFindPlaceholderInfo(path, isDirectory, out var placeholderInfo))
                throw new InvalidOperationException("Can't update non existing placeholder info");

            // The pin state is read before the update and reapplied at the end, so the placeholder
            // finishes with the pin state it started with. The result of that final SetPinState is
            // not checked.
            CF_PIN_STATE pinState = placeholderInfo.PinState;
            // onlyBasic sends zeroed metadata. Otherwise the metadata carries the given time and
            // size, with attributes left at 0 because none are passed.
            CF_FS_METADATA fsMetadata = onlyBasic ? default : CreateMetadata(modified, size);

            var fileIdCount = (fileId.Length * Marshal.SizeOf(fileId[0]));

            long usn = 0;
            HRESULT result;

            fixed (void* fileIdPointer = fileId)
            {
                if (isDirectory)
                {
                    // Required for directories
                    using SafeOpenWithOplock handle = new(path);
                    result = CldApi.CfUpdatePlaceholder(handle.Win32Handle, ref fsMetadata, (IntPtr)fileIdPointer, (uint)fileIdCount, null, 0, updateFlags, ref usn);
                }
                else
                {
                    using SafeOpen handle = new(path);
                    result = CldApi.CfUpdatePlaceholder(handle.Win32Handle, ref fsMetadata, (IntPtr)fileIdPointer, (uint)fileIdCount, null, 0, updateFlags, ref usn);
                }
            }

            // The exception carries the path in its message, and SetPinState below runs only after
            // a successful update.
            result.ThrowIfFailed($"Couldn't update placeholder info {path}");

            SetPinState(path, isDirectory, pinState, CF_SET_PIN_FLAGS.CF_SET_PIN_FLAG_NONE);
        }

        void NOTIFY_FILE_CLOSE_COMPLETION(in CF_CALLBACK_INFO callbackInfo, in CF_CALLBACK_PARAMETERS callbackParameters)
        {
            return;
        }

        void NOTIFY_FILE_OPEN_COMPLETION(in CF_CALLBACK_INFO callbackInfo, in CF_CALLBACK_PARAMETERS callbackParameters)
        {
            return;
        }

        void CANCEL_FETCH_DATA(in CF_CALLBACK_INFO callbackInfo, in CF_CALLBACK_PARAMETERS callbackParameters)
        {
            return;
        }

        void CANCEL_FETCH_PLACEHOLDERS(in CF_CALLBACK_INFO callbackInfo, in CF_CALLBACK_PARAMETERS callbackParameters)
        {
            return;
        }

        void FETCH_PLACEHOLDERS(in CF_CALLBACK_INFO callbackInfo, in CF_CALLBACK_PARAMETERS callbackParameters)
        {
            return;
        }

        string GetPath(CF_CALLBACK_INFO callbackInfo)
        {
            return callbackInfo.VolumeDosName + callbackInfo.NormalizedPath;
        }

        void FETCH_DATA(in CF_CALLBACK_INFO callbackInfo, in CF_CALLBACK_PARAMETERS callbackParameters)
        {
            return;
        }

        /// <summary>
        /// FileAttributes is set on metadata.BasicInfo after the initializer. This works because
        /// metadata is a local variable, so the nested struct field is changed in place. Attributes
        /// default to 0 when the caller omits them.
        /// </summary>
        CF_FS_METADATA CreateMetadata(DateTime modTime, long size, FileFlagsAndAttributes fileFlagsAndAttributes = default)
        {
            var metadata = new CF_FS_METADATA
            {
                FileSize = size,
                BasicInfo = CreateFileBasicInfo(modTime)
            };
            metadata.BasicInfo.FileAttributes = fileFlagsAndAttributes;
            return metadata;
        }

        /// <summary>
        /// Fills all four timestamps from the one value, so the placeholder reports identical
        /// creation, write, access and change times.
        /// </summary>
        FILE_BASIC_INFO CreateFileBasicInfo(DateTime modTime)
        {
            return new FILE_BASIC_INFO
            {
                CreationTime = modTime.ToFileTimeStruct(),
                LastWriteTime = modTime.ToFileTimeStruct(),
                LastAccessTime = modTime.ToFileTimeStruct(),
                ChangeTime = modTime.ToFileTimeStruct()
            };
        }
    }
}
