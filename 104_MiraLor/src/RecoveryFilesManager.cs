/*
 * Keeps a shared, file-backed registry of open documents, their temp folders, owning process ids
 * and states, so that separate app processes can find and recover work left behind by a process
 * that has exited. No registry is held in memory between calls. Each public method reloads the
 * store through FindLocked for reads, or ModifyLocked for read-modify-write, and acts on that
 * fresh copy. Writes go to a temporary file that then replaces the store. Events are raised after
 * the lock is released, and handlers that need data must query again. The claim and release
 * methods decide who owns a recovery by comparing stored process ids with the current one and
 * checking whether the recorded owner is still alive.
 */
using System.Linq;
using Polly;

namespace MiraLor
{
    public class RecoveryFilesManager : IRecoveryFilesManager
    {
        /// <summary>
        /// Used as the retry count for waiting on the store streams and for the Polly backoff in
        /// Retry.
        /// </summary>
        private const int MaxRetry = 5;
        /// <summary>
        /// Provides AppRegistryName, which is stamped on every new entry and used to keep other
        /// applications' entries out of the opened, recovery and process-id lookups.
        /// </summary>
        private readonly MiraLor.FileSystemInteractions.ILocalAppData localAppData;

        /// <summary>
        /// Raised only when Remove or RemoveIfNotUsed has actually deleted an entry and saved the
        /// store. It is not raised when the key was absent.
        /// </summary>
        public event System.EventHandler<EventArguments.FileKeyRemovedEventArgs> FileKeyRemoved;

        /// <summary>
        /// Raised by ChangeState on every call, and by claim and release only when they saved a
        /// change. Subscribers must query again to see the new state.
        /// </summary>
        public event System.EventHandler FileKeyStateChanged;

        /// <summary>
        /// Virtual so that tests can supply a fixed id. Only the recovery claim and release paths
        /// use it; the other methods read the real process id directly.
        /// </summary>
        protected virtual int GetCurrentProcessId()
        {
            return System.Diagnostics.Process.GetCurrentProcess().Id;
        }

        /// <summary>
        /// Virtual hook for the liveness check that decides whether a recorded owner still holds a
        /// file. It is used by claim and by OpenOrRecover.
        /// </summary>
        protected virtual bool IsAppProcessAlive(int processId)
        {
            return MiraLor.Utils.ApplicationUtils.IsCurrentAppProcess(processId);
        }

        public RecoveryFilesManager(MiraLor.FileSystemInteractions.ILocalAppData localAppData)
        {
            this.localAppData = localAppData;
        }

        /// <summary>
        /// Wipes the whole open-files directory, including every temp folder, and recreates it
        /// empty. The registry file itself is not touched, so any remaining entries point at
        /// folders that no longer exist.
        /// </summary>
        public void Clear()
        {
            try
            {
                if (System.IO.Directory.Exists(PathConstants.OpenFilesDirectory))
                {
                    // ForceDeleteDirectory clears attributes first, so read-only content inside
                    // the folder does not stop the recursive delete.
                    this.ForceDeleteDirectory(PathConstants.OpenFilesDirectory);
                }

                System.IO.Directory.CreateDirectory(PathConstants.OpenFilesDirectory);
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            catch (System.Exception)
            {
                // Any failure other than a missing file, such as an IO or permission error, is
                // reported as access denied for the directory.
                throw new OpenFileManagerAccessDeniedException(PathConstants.OpenFilesDirectory);
            }
        }

        /// <summary>
        /// CreateEntry makes a new random temp folder on disk while the lock is held, then the
        /// entry is added and the store is always saved.
        /// </summary>
        public void Add(FileSystemInteractions.XmlSerialization.FileKey key, FileState state, int procid)
        {
            this.ModifyLocked(openFilesManager =>
            {
                var openFile = this.CreateEntry(key, state, procid);
                openFilesManager.Add(key, openFile);
                return true;
            });
        }

        /// <summary>
        /// Deletes the entry's temp folder and its sibling .zip file, removes the entry, saves, and
        /// then raises FileKeyRemoved. Cleanup errors are written to the console and do not stop
        /// the entry from being removed.
        /// </summary>
        public void Remove(FileSystemInteractions.XmlSerialization.FileKey key)
        {
            if (this.ModifyLocked(openFilesManager =>
            {
                var openFile = openFilesManager.Find(key);
                if (openFile != null)
                {
                    string tempFolder = openFile.TempDirectory;
                    try
                    {
                        // If the folder is missing, DirectoryNotFoundException ends this try
                        // before the .zip delete is attempted.
                        this.ForceDeleteDirectory(tempFolder);
                        System.IO.File.Delete(tempFolder + ".zip");
                    }
                    catch (System.IO.DirectoryNotFoundException)
                    {
                    }
                    catch (System.Exception e)
                    {
                        System.Console.WriteLine("Error! Unable to remove temp folder " + tempFolder);
                        System.Console.Write(e);
                    }

                    openFilesManager.Remove(key);
                    return true;
                }
                else
                {
                    System.Console.WriteLine("Warning! Entry for " + key.ToString() + " was not found!");
                }

                // Returning false makes ModifyLocked skip the save, so no event is raised for an
                // unknown key.
                return false;
            }))
            {
                EventArguments.FileKeyRemovedEventArgs eventArgs = new EventArguments.FileKeyRemovedEventArgs(key);
                this.OnFileKeyRemoved(eventArgs);
            }
        }

        /// <summary>
        /// Same as Remove, except that it refuses to delete an entry whose owner process is judged
        /// a running instance of this app, and it leaves any .zip file alone.
        /// </summary>
        public void RemoveIfNotUsed(FileSystemInteractions.XmlSerialization.FileKey key)
        {
            if (this.ModifyLocked(openFilesManager =>
            {
                var openFile = openFilesManager.Find(key);
                if (openFile != null)
                {
                    // The exception is thrown inside ModifyLocked before anything is saved, so the
                    // store stays unchanged and the caller gets InvalidOperationException.
                    if (this.IsFileOpened(openFile))
                    {
                        // file is opened by some process
                        throw new System.InvalidOperationException("File is currently used by a process");
                    }

                    string tempFolder = openFile.TempDirectory;
                    try
                    {
                        this.ForceDeleteDirectory(tempFolder);
                    }
                    catch (System.IO.DirectoryNotFoundException)
                    {
                    }
                    catch (System.Exception)
                    {
                    }

                    openFilesManager.Remove(key);
                    return true;
                }

                return false;
            }))
            {
                EventArguments.FileKeyRemovedEventArgs eventArgs = new EventArguments.FileKeyRemovedEventArgs(key);
                this.OnFileKeyRemoved(eventArgs);
            }
        }

        /// <summary>
        /// Uses an exact key lookup only, without the cloud-id fallback that FindOpenFile applies.
        /// </summary>
        public bool Contains(FileSystemInteractions.XmlSerialization.FileKey key)
        {
            return this.FindLocked(openFilesManager =>
            {
                if (openFilesManager.Find(key) != null)
                {
                    return true;
                }

                return false;
            });
        }

        /// <summary>
        /// Re-keys an entry in place, keeping its temp folder, process id and state. Equal keys are
        /// a no-op and take no lock. No event is raised.
        /// </summary>
        public void ReplaceKey(FileSystemInteractions.XmlSerialization.FileKey oldKey, FileSystemInteractions.XmlSerialization.FileKey newKey)
        {
            if (!oldKey.Equals(newKey))
            {
                this.ModifyLocked(openFilesManager =>
                {
                    var openFile = openFilesManager.Find(oldKey);
                    if (openFile != null)
                    {
                        openFile.FileKey = newKey;
                        openFile.AccessDateTime = this.DateTimeNow();
                        // The entry is removed under its old key and added under the new one,
                        // because the store is indexed by key and changing FileKey alone would
                        // leave the old index.
                        openFilesManager.Remove(oldKey);
                        openFilesManager.Add(newKey, openFile);
                        return true;
                    }
                    else
                    {
                        System.Console.WriteLine("Error! Entry for " + oldKey.ToString() + " was not found!");
                    }

                    return false;
                });
            }
        }

        /// <summary>
        /// Only a real state change is saved. Switching to Recover also moves ownership to this
        /// process.
        /// </summary>
        public void ChangeState(FileSystemInteractions.XmlSerialization.FileKey key, FileState newState)
        {
            this.ModifyLocked(openFilesManager =>
            {
                var openFile = openFilesManager.Find(key);
                if (openFile != null)
                {
                    if (openFile.State == newState)
                    {
                        System.Console.WriteLine("Warning! Old state is the same as the new one.");
                    }
                    else
                    {
                        openFile.State = newState;
                        openFile.AccessDateTime = this.DateTimeNow();
                        if (newState == FileState.Recover)
                        {
                            openFile.ProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
                        }

                        return true;
                    }
                }
                else
                {
                    System.Console.WriteLine("Warning! Entry for " + key?.ToString() + " was not found!");
                }

                return false;
            });

            // trigger event, event callers will retrieve the updated data
            this.OnStateChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Stores the detected content type. Saving happens only when the value differs, and the
        /// access time is refreshed at the same moment.
        /// </summary>
        public void SetRealContentType(FileSystemInteractions.XmlSerialization.FileKey key, string type)
        {
            this.ModifyLocked(openFilesManager =>
            {
                var openFile = openFilesManager.Find(key);
                if (openFile != null)
                {
                    if (openFile.RealType != type)
                    {
                        openFile.RealType = type;
                        openFile.AccessDateTime = this.DateTimeNow();
                        return true;
                    }
                }
                else
                {
                    System.Console.WriteLine("Warning! Entry for " + key.ToString() + " was not found!");
                }

                return false;
            });
        }

        /// <summary>
        /// Returns null both for a missing entry and for an entry with no RealType recorded.
        /// </summary>
        public string GetRealContentType(FileSystemInteractions.XmlSerialization.FileKey key)
        {
            return this.FindLocked(openFilesManager =>
            {
                var openFile = openFilesManager.Find(key);
                if (openFile != null)
                {
                    return openFile.RealType;
                }

                return null;
            });
        }

        public FileState? GetState(FileSystemInteractions.XmlSerialization.FileKey key)
        {
            // GetStateCore does an exact-key lookup, so a cloud key that matches only by file id
            // yields null here, even though GetProcessId would find the entry.
            return this.FindLocked(openFilesManager => this.GetStateCore(openFilesManager, key));
        }

        public System.Collections.Generic.IEnumerable<string> ListTempFolders()
        {
            // The Select is deferred, so it runs over the already-loaded snapshot when the caller
            // enumerates, after the lock has been released.
            return this.FindLocked(openFilesManager => openFilesManager.GetOpenFiles().Select(openFile => openFile.TempDirectory));
        }

        /// <summary>
        /// Finds this application's entries that are still in Opened or Opening state but whose
        /// owner is not judged a running app process. These are left-over unmodified opens that
        /// ClearOpenedUnModifiedFiles removes.
        /// </summary>
        public System.Collections.Generic.IEnumerable<FileSystemInteractions.XmlSerialization.OpenFile> GetListOfOpenedFiles()
        {
            return this.FindLocked(openFilesManager =>
            {
                bool SelectionPredicate(FileSystemInteractions.XmlSerialization.OpenFile openFile)
                {
                    return
                        openFile.ApplicationName is not null &&
                        openFile.ApplicationName == this.localAppData.AppRegistryName &&
                        (openFile.State == FileState.Opened || openFile.State == FileState.Opening) &&
                        !MiraLor.Utils.ApplicationUtils.IsCurrentAppProcess(openFile.ProcessId);
                }

                return openFilesManager.GetOpenFiles().Where(SelectionPredicate);
            });
        }

        /// <summary>
        /// Finds this application's entries in a modified or Recover state whose owner is not
        /// judged a running app process. Each is paired with its parsed access time, or null if
        /// that time cannot be parsed.
        /// </summary>
        public System.Collections.Generic.IEnumerable<System.Tuple<FileSystemInteractions.XmlSerialization.FileKey, System.DateTime?>> GetListOfFilesForRecover()
        {
            return this.FindLocked(openFilesManager =>
            {
                bool SelectionPredicate(FileSystemInteractions.XmlSerialization.OpenFile openFile)
                {
                    return
                        openFile.ApplicationName is not null &&
                        openFile.ApplicationName == this.localAppData.AppRegistryName &&
                        (openFile.State == FileState.OpenedModified || openFile.State == FileState.OpenedModifiedWithCollaboration || openFile.State == FileState.Recover) &&
                        !MiraLor.Utils.ApplicationUtils.IsCurrentAppProcess(openFile.ProcessId);
                }

                System.Tuple<FileSystemInteractions.XmlSerialization.FileKey, System.DateTime?> SelectionFunction(FileSystemInteractions.XmlSerialization.OpenFile row)
                {
                    // The parse result is ignored on purpose, because a failed parse already sets
                    // dt to null and the entry is still listed.
                    this.TryParseDateTime(row.AccessDateTime, out System.DateTime? dt);
                    return new System.Tuple<FileSystemInteractions.XmlSerialization.FileKey, System.DateTime?>(row.FileKey, dt);
                }

                return openFilesManager.GetOpenFiles().Where(SelectionPredicate).Select(SelectionFunction);
            });
        }

        /// <summary>
        /// Loads the store and reports whether at least one candidate for recovery exists.
        /// </summary>
        public bool HasFilesForRecovery()
        {
            return this.GetListOfFilesForRecover().Any();
        }

        /// <summary>
        /// Each Remove takes its own lock and reloads the store, so the list can go stale while it
        /// is being processed. Remove only logs keys that have already disappeared.
        /// </summary>
        public void ClearUnrecoveredFiles()
        {
            // Discards every recoverable entry and its temp folder, raising FileKeyRemoved for
            // each entry it removes.
            foreach (var tuple in this.GetListOfFilesForRecover())
            {
                this.Remove(tuple.Item1);
            }
        }

        /// <summary>
        /// Removes left-over unmodified entries, then deletes temp folders that no remaining entry
        /// refers to. Any failure is logged rather than thrown.
        /// </summary>
        public void ClearOpenedUnModifiedFiles()
        {
            try
            {
                foreach (var file in this.GetListOfOpenedFiles())
                {
                    this.Remove(file.FileKey);
                }

                this.ClearUnusedFolders();
            }
            catch (System.Exception e)
            {
                QuareFen.Logging.Log.WriteRelease(nameof(RecoveryFilesManager), $"Cannot clear opened unmodified files! : {e}");
            }
        }

        /// <summary>
        /// Returns null and logs when there is no entry, including after the cloud-id fallback in
        /// FindOpenFile fails.
        /// </summary>
        public string GetTempDirectory(FileSystemInteractions.XmlSerialization.FileKey key)
        {
            return this.FindLocked(openFilesManager =>
            {
                var openFile = openFilesManager.Find(key);
                if (openFile != null)
                {
                    return openFile.TempDirectory;
                }
                else
                {
                    QuareFen.Logging.Log.WriteRelease(nameof(RecoveryFilesManager), $"Entry for key was not found : {key}");
                }

                return null;
            });
        }

        /// <summary>
        /// Only returns a key when the given process is not judged a running app process, so a live
        /// owner yields null. Null is also returned when no entry has that id for this application.
        /// </summary>
        public FileSystemInteractions.XmlSerialization.FileKey GetFileKeyByProcessId(int processId)
        {
            return this.FindLocked(
                openFilesManager => openFilesManager.GetOpenFiles().FirstOrDefault(openFile =>
                openFile.ProcessId == processId
                && openFile.ApplicationName == this.localAppData.AppRegistryName
                && !MiraLor.Utils.ApplicationUtils.IsCurrentAppProcess(processId))?.FileKey);
        }

        public int GetProcessId(FileSystemInteractions.XmlSerialization.FileKey key)
        {
            // Returns -1 when no entry matches, either exactly or by cloud file id. Callers treat
            // a negative value as "no owner".
            return this.FindLocked(openFilesManager => this.GetProcessIdCore(openFilesManager, key));
        }

        /// <summary>
        /// Collects every entry that refers to the given cloud account and file, either as a
        /// versionless cloud key or as a local file mapped to it. It then yields those whose
        /// recorded process is found under the current process name and is not this process.
        /// </summary>
        public System.Collections.Generic.IEnumerable<(FileSystemInteractions.XmlSerialization.FileKey FileKey, System.Diagnostics.Process Process)> GetLatestOpenedFileVersionProcesses(string account, string key)
        {
            // Because this method is an iterator, the locked store read happens on the first
            // enumeration and not at the call.
            var keyProcessIds = this.FindLocked(openFilesManager =>
            {
                System.Collections.Generic.List<(FileSystemInteractions.XmlSerialization.FileKey FileKey, int ProcessId)> fileProcessIds = new();
                foreach (var item in openFilesManager.GetAll())
                {
                    if ((item.Key is FileSystemInteractions.XmlSerialization.CloudFileKey openFile && openFile.FileId.Account == account && openFile.FileId.FileKey == key && string.IsNullOrEmpty(openFile.Version))
                        || (item.Key is FileSystemInteractions.XmlSerialization.LocalFileKey localFile && localFile.MappedFile is not null && localFile.MappedFile.Account == account && localFile.MappedFile.FileKey == key))
                    {
                        fileProcessIds.Add((item.Key, item.Value.ProcessId));
                    }
                }

                return fileProcessIds;
            });

            int currentProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
            foreach (var item in keyProcessIds)
            {
                if (MiraLor.Utils.ApplicationUtils.FindProcessWithCurrentProcessName(item.ProcessId, out System.Diagnostics.Process process) &&
                    process.Id != currentProcessId)
                {
                    yield return (item.FileKey, process);
                }
            }
        }

        /// <summary>
        /// Works in two passes. A cheap read-locked pass decides whether claiming would change the
        /// store. Only then is the write lock taken and the same logic re-run, because another
        /// process may have changed the entry between the two locks. The second pass's outputs
        /// replace the first's.
        /// </summary>
        public RecoveryClaimResult TryClaimForRecovery(FileSystemInteractions.XmlSerialization.FileKey key, bool collaborationSupported, out FileSystemInteractions.XmlSerialization.FileKey savedKey)
        {
            FileSystemInteractions.XmlSerialization.FileKey foundedKey = null;
            RecoveryClaimResult result = RecoveryClaimResult.NotForRecovery;

            int processId = this.GetCurrentProcessId();

            bool readOnlyClaim = this.FindLocked(openFilesManager => this.ClaimForRecoveryCore(openFilesManager, key, collaborationSupported, processId, out foundedKey, out result));

            bool stateChanged = false;
            if (readOnlyClaim)
            {
                // If the first pass found the file already claimed, or claimed by another process,
                // this step is skipped and the read-only result stands.
                stateChanged = this.ModifyLocked(openFilesManager =>
                    this.ClaimForRecoveryCore(openFilesManager, key, collaborationSupported, processId, out foundedKey, out result));
            }

            savedKey = foundedKey;
            if (stateChanged)
            {
                this.OnStateChanged(System.EventArgs.Empty);
            }

            // Ordinary files that have nothing to recover are not logged.
            if (result != RecoveryClaimResult.NotForRecovery)
            {
                QuareFen.Logging.Log.WriteRelease(nameof(RecoveryFilesManager), $"Recovery claim for {key}: {result}, pid {processId}");
            }

            return result;
        }

        /// <summary>
        /// Decides a claim against one snapshot. Example: the entry is owned by pid 4200, which has
        /// exited, with state OpenedModified, and we are pid 5100. It becomes Recover and owned by
        /// 5100, the result is Claimed, and the method returns true so the caller saves. If pid
        /// 4200 were still alive, the result would be ClaimedByOther and nothing would change.
        /// </summary>
        private bool ClaimForRecoveryCore(
            MiraLor.FileSystemInteractions.OpenFilesManager openFilesManager,
            MiraLor.FileSystemInteractions.XmlSerialization.FileKey key,
            bool collaborationSupported,
            int processId,
            out MiraLor.FileSystemInteractions.XmlSerialization.FileKey savedKey,
            out RecoveryClaimResult result)
        {
            bool stateChanged = false;
            savedKey = null;
            result = RecoveryClaimResult.NotForRecovery;

            var currentOwner = this.GetProcessIdCore(openFilesManager, key);
            // GetProcessIdCore returns -1 when no entry is found, so a negative value leaves the
            // result at NotForRecovery.
            if (currentOwner >= 0)
            {
                var openFile = this.FindOpenFile(openFilesManager, key);

                // This process already owns the entry, so the claim succeeds without writing
                // anything.
                if (currentOwner == processId)
                {
                    savedKey = openFile.FileKey;
                    result = RecoveryClaimResult.Claimed;
                }
                else if (this.IsAppProcessAlive(currentOwner))
                {
                    result = RecoveryClaimResult.ClaimedByOther;
                }
                else
                {
                    var state = openFile.State;
                    // A collaboration-modified file is only taken over when the caller cannot
                    // handle collaboration. Unmodified states are never claimed.
                    if (state == FileState.OpenedModified ||
                        state == FileState.Recover ||
                        (!collaborationSupported && state == FileState.OpenedModifiedWithCollaboration))
                    {
                        openFile.State = FileState.Recover;
                        openFile.ProcessId = processId;
                        openFile.AccessDateTime = this.DateTimeNow();
                        savedKey = openFile.FileKey;
                        result = RecoveryClaimResult.Claimed;
                        stateChanged = true;
                    }
                }
            }

            return stateChanged;
        }

        /// <summary>
        /// Gives a Recover entry back as OpenedModified so that another process can claim it later.
        /// It does nothing unless this process is the recorded owner.
        /// </summary>
        public void ReleaseRecoveryClaim(FileSystemInteractions.XmlSerialization.FileKey key)
        {
            int processId = this.GetCurrentProcessId();

            if (this.ModifyLocked(openFilesManager => this.ReleaseRecoveryClaimCore(openFilesManager, key, processId)))
            {
                this.OnStateChanged(System.EventArgs.Empty);
                QuareFen.Logging.Log.WriteRelease(nameof(RecoveryFilesManager), $"Recovery claim released for {key}, pid {processId}");
            }
        }

        private bool ReleaseRecoveryClaimCore(MiraLor.FileSystemInteractions.OpenFilesManager openFilesManager, MiraLor.FileSystemInteractions.XmlSerialization.FileKey key, int processId)
        {
            bool stateChanged = false;
            var openFile = openFilesManager.Find(key);
            if (openFile != null)
            {
                if (openFile.State == FileState.Recover && openFile.ProcessId == processId)
                {
                    openFile.State = FileState.OpenedModified;
                    openFile.AccessDateTime = this.DateTimeNow();
                    stateChanged = true;
                }
            }

            return stateChanged;
        }

        /// <summary>
        /// Allows saving when there is no owner or this process owns the file. It forbids saving
        /// when the owner is judged a running app process, and allows it otherwise.
        /// </summary>
        public bool CanSaveAs(FileSystemInteractions.XmlSerialization.FileKey key)
        {
            int processId = this.GetProcessId(key);
            if (processId < 0 || System.Diagnostics.Process.GetCurrentProcess().Id == processId)
            {
                // this instance
                return true;
            }
            else if (MiraLor.Utils.ApplicationUtils.IsCurrentAppProcess(processId))
            {
                // another instance, same app version
                return false;
            }
            else
            {
                // another instance, different app version, we know nothing for sure
                return true;
            }
        }

        /// <summary>
        /// Convenience overload that records this process as the owner.
        /// </summary>
        public void Add(FileSystemInteractions.XmlSerialization.FileKey key, FileState state)
        {
            int procid = System.Diagnostics.Process.GetCurrentProcess().Id;
            this.Add(key, state, procid);
        }

        /// <summary>
        /// Adds a fresh Opening entry for an unknown key. For a known modified entry whose owner is
        /// this process or is dead, it switches the entry to Recover and takes ownership.
        /// </summary>
        public void OpenOrRecover(FileSystemInteractions.XmlSerialization.FileKey key)
        {
            int procid = System.Diagnostics.Process.GetCurrentProcess().Id;
            this.ModifyLocked(openFilesManager =>
            {
                var openFile = openFilesManager.Find(key);
                if (openFile != null)
                {
                    // Reopening a modified file that has been left behind takes it over for
                    // recovery. Any other case means the file is already open somewhere,
                    // and the method throws.
                    if ((openFile.State == FileState.OpenedModified || openFile.State == FileState.OpenedModifiedWithCollaboration) &&
                        (openFile.ProcessId == procid || !this.IsAppProcessAlive(openFile.ProcessId)))
                    {
                        openFile.State = FileState.Recover;
                        openFile.ProcessId = procid;
                    }
                    else
                    {
                        // Thrown inside ModifyLocked before any save, so the existing entry is
                        // left untouched.
                        throw new FileSystemInteractions.RecoveryFilesMangerKeyAlreadyAddedException("Key already existed!");
                    }
                }
                else
                {
                    var newOpenFile = this.CreateEntry(key, FileState.Opening, procid);
                    openFilesManager.Add(key, newOpenFile);
                }

                return true;
            });
        }

        /// <summary>
        /// Probes the format with indexes 1, 2, 3 and so on until a key has no entry. For example,
        /// a format of "New {0}" with "New 1" already taken gives "New 2". Probing and adding
        /// happen under one write lock, so two processes cannot pick the same name.
        /// </summary>
        public FileSystemInteractions.XmlSerialization.NewFileKey CreateAndAddNewFileKey(string fileNameFormat)
        {
            MiraLor.FileSystemInteractions.XmlSerialization.NewFileKey fileKey = null;
            this.ModifyLocked(openFilesManager =>
            {
                int index = 1;
                do
                {
                    var fileName = string.Format(fileNameFormat, index++);
                    fileKey = new MiraLor.FileSystemInteractions.XmlSerialization.NewFileKey(fileName);
                }
                while (this.GetProcessIdCore(openFilesManager, fileKey) != -1);

                this.AddToFilesManager(openFilesManager, fileKey);

                return true;
            });

            return fileKey;
        }

        /// <summary>
        /// Same probing as the string overload, with the formatter producing the name for each
        /// index.
        /// </summary>
        public FileSystemInteractions.XmlSerialization.NewFileKey CreateAndAddNewFileKey(FileSystemInteractions.NewFileNameFormatters.IFileNameFormatter formatter)
        {
            MiraLor.FileSystemInteractions.XmlSerialization.NewFileKey fileKey = null;
            this.ModifyLocked(openFilesManager =>
            {
                int index = 1;
                do
                {
                    var fileName = formatter.Format(index++);
                    fileKey = new MiraLor.FileSystemInteractions.XmlSerialization.NewFileKey(fileName);
                }
                while (this.GetProcessIdCore(openFilesManager, fileKey) != -1);

                this.AddToFilesManager(openFilesManager, fileKey);

                return true;
            });

            return fileKey;
        }

        /// <summary>
        /// Always adds an Opening entry owned by this process, with a new temp folder.
        /// </summary>
        public void AddKey(FileSystemInteractions.XmlSerialization.FileKey key)
        {
            this.ModifyLocked(openFilesManager =>
            {
                this.AddToFilesManager(openFilesManager, key);
                return true;
            });
        }

        /// <summary>
        /// Resets attributes on the root and on every nested file and folder, so read-only or
        /// hidden items do not make the recursive delete fail. Errors while setting attributes are
        /// ignored, but Delete can still throw.
        /// </summary>
        public void ForceDeleteDirectory(string path)
        {
            var directory = new System.IO.DirectoryInfo(path) { Attributes = System.IO.FileAttributes.Normal };

            foreach (var info in directory.GetFileSystemInfos("*", System.IO.SearchOption.AllDirectories))
            {
                try
                {
                    info.Attributes = System.IO.FileAttributes.Normal;
                }
                catch
                {
                }
            }

            directory.Delete(true);
        }

        /// <summary>
        /// Exchanges the temp folders of two entries. Nothing is saved unless both keys exist.
        /// </summary>
        public void SwapTempFolder(FileSystemInteractions.XmlSerialization.FileKey from, FileSystemInteractions.XmlSerialization.FileKey to)
        {
            this.ModifyLocked(openFilesManager =>
            {
                var fromFile = openFilesManager.Find(from);
                var toFile = openFilesManager.Find(to);
                if (fromFile != null && toFile != null)
                {
                    string temp = toFile.TempDirectory;
                    toFile.TempDirectory = fromFile.TempDirectory;
                    fromFile.TempDirectory = temp;

                    return true;
                }

                return false;
            });
        }

        public FileSystemInteractions.XmlSerialization.LocalFileKey GetLocalKeyByPath(string path)
        {
            // Returns the first stored local key whose FilePath matches exactly, using ordinal
            // string equality.
            return this.FindLocked(openFilesManager => openFilesManager.GetKeys().OfType<FileSystemInteractions.XmlSerialization.LocalFileKey>().FirstOrDefault(lfk => lfk.FilePath == path));
        }

        /// <summary>
        /// Sets the mapping on the key object held inside the stored entry, not on the caller's
        /// key, so the change is the one that gets saved.
        /// </summary>
        public void SetMappedFile(FileSystemInteractions.XmlSerialization.LocalFileKey key, FileSystemInteractions.XmlSerialization.MappedFile mappedFile)
        {
            this.ModifyLocked(openFilesManager =>
            {
                if (openFilesManager.Find(key)?.FileKey is MiraLor.FileSystemInteractions.XmlSerialization.LocalFileKey localFileKey)
                {
                    localFileKey.MappedFile = mappedFile;
                    return true;
                }

                return false;
            });
        }

        protected virtual void OnStateChanged(System.EventArgs e)
        {
            this.FileKeyStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Deletes every folder under the open-files directory that no entry lists as its temp
        /// directory. Paths are compared case-insensitively. All errors are swallowed, so leftover
        /// folders are simply kept.
        /// </summary>
        private void ClearUnusedFolders()
        {
            try
            {
                // The deferred query is re-run by each Contains call below, and each run reads the
                // same loaded snapshot.
                var tempDirs = this.ListTempFolders();

                if (System.IO.Directory.Exists(PathConstants.OpenFilesDirectory))
                {
                    foreach (var dir in System.IO.Directory.EnumerateDirectories(PathConstants.OpenFilesDirectory))
                    {
                        if (!tempDirs.Contains(dir, System.StringComparer.OrdinalIgnoreCase))
                        {
                            try
                            {
                                this.ForceDeleteDirectory(dir);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A random file name under the open-files directory gives each entry its own temp folder.
        /// </summary>
        private string CreateTemporaryDirectory()
        {
            string path = System.IO.Path.Combine(PathConstants.OpenFilesDirectory, System.IO.Path.GetRandomFileName());

            if (System.IO.Directory.CreateDirectory(path).Exists)
            {
                return path;
            }
            else
            {
                throw new OpenFileManagerAccessDeniedException(PathConstants.OpenFilesDirectory);
            }
        }

        /// <summary>
        /// Holds a read stream on the lock file while loading a fresh copy of the store and running
        /// func on it. Deferred queries returned by func are evaluated after both streams are
        /// closed.
        /// </summary>
        protected virtual T FindLocked<T>(System.Func<FileSystemInteractions.OpenFilesManager, T> func)
        {
            string path = this.InitializeDataStore();

            using (Utils.StreamHelper.WaitForReadStream(PathConstants.OpenFilesLock, 50))
            {
                using (var stream = Utils.StreamHelper.WaitForReadStream(path, MaxRetry))
                {
                    var loader = new FileSystemInteractions.Loading.OpenFilesLoader(stream);
                    FileSystemInteractions.OpenFilesManager openFileManager = new();
                    try
                    {
                        openFileManager.Load(loader);
                    }
                    catch (System.Runtime.Serialization.SerializationException ex)
                    {
                        // Corrupt store content surfaces as OpenFilesManagerException instead of a
                        // raw serialization error.
                        throw new Exceptions.OpenFilesManagerException("OFM cannot be loaded!", ex);
                    }

                    return func(openFileManager);
                }
            }
        }

        /// <summary>
        /// Takes the lock file for read-write, so writers exclude one another. It loads the store
        /// and runs modify. Only when modify returns true is the store written to the temp path,
        /// the old file deleted and the temp file moved into place. A false result or a thrown
        /// exception leaves the store file untouched.
        /// </summary>
        protected virtual bool ModifyLocked(System.Func<FileSystemInteractions.OpenFilesManager, bool> modify)
        {
            string path = this.InitializeDataStore();

            using (Utils.StreamHelper.WaitForReadWriteStream(PathConstants.OpenFilesLock, 50))
            {
                FileSystemInteractions.OpenFilesManager openFilesManager = new();

                // The read stream is closed before saving so that the original file can be deleted
                // and replaced.
                using (var stream = Utils.StreamHelper.WaitForReadStream(path, MaxRetry))
                {
                    var loader = new FileSystemInteractions.Loading.OpenFilesLoader(stream);
                    try
                    {
                        openFilesManager.Load(loader);
                    }
                    catch (System.Runtime.Serialization.SerializationException ex)
                    {
                        throw new Exceptions.OpenFilesManagerException("OFM cannot be loaded!", ex);
                    }
                }

                if (modify(openFilesManager) == true)
                {
                    using (var stream = Utils.StreamHelper.WaitForWriteStream(PathConstants.OpenFilesTmp, MaxRetry))
                    {
                        var saver = new FileSystemInteractions.Saving.OpenFilesSaver(stream);
                        openFilesManager.Save(saver);
                    }

                    System.IO.File.Delete(path);
                    System.IO.File.Move(PathConstants.OpenFilesTmp, path);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Makes sure both directories exist before any access and returns the store path.
        /// CreateDirectory does nothing for a directory that already exists.
        /// </summary>
        private string InitializeDataStore()
        {
            System.IO.Directory.CreateDirectory(PathConstants.ApplicationDataDirectory);
            System.IO.Directory.CreateDirectory(PathConstants.OpenFilesDirectory);

            return PathConstants.OpenFilesPath_v3;
        }

        /// <summary>
        /// Access times are stored as invariant-culture text in the form used by TryParseDateTime,
        /// for example 2020-01-31 14-05-09.
        /// </summary>
        private string DateTimeNow()
        {
            return this.DateTimeToString(System.DateTime.Now, System.Globalization.CultureInfo.InvariantCulture);
        }

        private string DateTimeToString(System.DateTime dt, System.IFormatProvider formatProvider)
        {
            return dt.ToString("yyyy-MM-dd HH-mm-ss", formatProvider);
        }

        /// <summary>
        /// Parses the stored access-time text. Null or empty input, or text that fails both the
        /// invariant and the current-culture attempt, gives null and false.
        /// </summary>
        private bool TryParseDateTime(string str, out System.DateTime? dateTime)
        {
            if (string.IsNullOrEmpty(str))
            {
                dateTime = null;
                return false;
            }

            try
            {
                dateTime = System.DateTime.ParseExact(str, "yyyy-MM-dd HH-mm-ss", System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
            catch (System.FormatException)
            {
                // try with system locale
                if (System.DateTime.TryParseExact(str, "yyyy-MM-dd HH-mm-ss", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out System.DateTime parsed))
                {
                    dateTime = parsed;
                    return true;
                }

                dateTime = null;
                return false;
            }
            catch
            {
                dateTime = null;
                return false;
            }
        }

        /// <summary>
        /// The sender is the type object rather than this instance. Exceptions from handlers are
        /// swallowed so that removal always completes.
        /// </summary>
        private void OnFileKeyRemoved(EventArguments.FileKeyRemovedEventArgs args)
        {
            try
            {
                this.FileKeyRemoved?.Invoke(typeof(RecoveryFilesManager), args);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds an entry stamped with the current time and this application's name. The temp
        /// folder is created on disk even if the later add fails.
        /// </summary>
        private FileSystemInteractions.XmlSerialization.OpenFile CreateEntry(FileSystemInteractions.XmlSerialization.FileKey key, FileState state, int procid)
        {
            string tempDirectory = this.CreateTemporaryDirectory();

            return new FileSystemInteractions.XmlSerialization.OpenFile
            {
                FileKey = key,
                TempDirectory = tempDirectory,
                ProcessId = procid,
                State = state,
                AccessDateTime = this.DateTimeNow(),
                ApplicationName = this.localAppData.AppRegistryName,
            };
        }

        /// <summary>
        /// Returns -1 as the "not found" marker, which the claim logic and the new-key loops rely
        /// on.
        /// </summary>
        private int GetProcessIdCore(FileSystemInteractions.OpenFilesManager openFileManager, FileSystemInteractions.XmlSerialization.FileKey key)
        {
            var item = this.FindOpenFile(openFileManager, key);
            if (item != null)
            {
                return item.ProcessId;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Tries the exact key first. Otherwise it derives a cloud file id from a mapped local key,
        /// a versionless cloud key or a shared link, and returns the first entry whose key matches
        /// that id. This lets different key types for the same cloud file resolve to one entry.
        /// Other key types return null.
        /// </summary>
        private FileSystemInteractions.XmlSerialization.OpenFile FindOpenFile(FileSystemInteractions.OpenFilesManager filesManager, FileSystemInteractions.XmlSerialization.FileKey key)
        {
            var openfile = filesManager.Find(key);
            if (openfile is not null)
            {
                return openfile;
            }

            var allOpenFiles = filesManager.GetOpenFiles();
            Cloud.FileId fileId = key switch
            {
                FileSystemInteractions.XmlSerialization.LocalFileKey { MappedFile: not null } md => new Cloud.FileId(md.MappedFile.Account, md.MappedFile.FileKey),
                FileSystemInteractions.XmlSerialization.CloudFileKey { Version: null or { Length: 0 } } cld => new Cloud.FileId(cld.FileId.Account, cld.FileId.FileKey),
                FileSystemInteractions.XmlSerialization.SharedLinkKey sl => new Cloud.FileId(sl.FileId.Account, sl.FileId.FileKey),
                _ => null,
            };

            if (fileId is not null)
            {
                openfile = allOpenFiles.FirstOrDefault(file => file.FileKey.EqualsBy(fileId));
            }

            return openfile;
        }

        /// <summary>
        /// Used for keys created by this process, so the entry always starts as Opening and is
        /// owned by the current process.
        /// </summary>
        private void AddToFilesManager(FileSystemInteractions.OpenFilesManager openFilesManager, FileSystemInteractions.XmlSerialization.FileKey fileKey)
        {
            int procid = System.Diagnostics.Process.GetCurrentProcess().Id;
            var newOpenFile = this.CreateEntry(fileKey, FileState.Opening, procid);
            openFilesManager.Add(fileKey, newOpenFile);
        }

        /// <summary>
        /// The entry counts as in use when its recorded process id is judged a running app process.
        /// </summary>
        private bool IsFileOpened(FileSystemInteractions.XmlSerialization.OpenFile openFile)
        {
            return MiraLor.Utils.ApplicationUtils.IsCurrentAppProcess(openFile.ProcessId);
        }

        /// <summary>
        /// Retries the action on TException, waiting a constant 50 ms between attempts and making
        /// up to MaxRetry retries, after which the last exception propagates.
        /// </summary>
        private void Retry<TException>(System.Action action)
            where TException : System.Exception
        {
            var pause = Polly.Contrib.WaitAndRetry.Backoff.ConstantBackoff(System.TimeSpan.FromMilliseconds(50), MaxRetry);
            Polly.Policy.Handle<TException>()
                .WaitAndRetry(pause)
                .Execute(action);
        }

        /// <summary>
        /// Exact-key lookup; a missing entry gives null.
        /// </summary>
        private FileState? GetStateCore(FileSystemInteractions.OpenFilesManager openFilesManager, FileSystemInteractions.XmlSerialization.FileKey key)
        {
            var openFile = openFilesManager.Find(key);
            if (openFile != null)
            {
                return openFile.State;
            }

            return null;
        }
    }
}
