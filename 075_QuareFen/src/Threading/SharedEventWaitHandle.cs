using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace QuareFen.Threading
{
    /// <summary>
    /// A cross process data exchange using registered event flags (WaitHandles).
    /// Listeners can subscribe to events in other processes by registering and then listening
    /// for "Triggers" which are cross process "Emits" or "Sends".
    /// 
    /// Data is exhcnaged through memory maped files. Synchronization is achieved through mutexes and Windows EventsWaitHandles.
    /// </summary>
    public sealed class SharedEventWaitHandle : IDisposable
    {
        public SharedEventWaitHandle(
            string name,
            int maxListeners = 1024)
        {
            Name = name;
            // MaxListeners also sets the size of the shared mapping when this instance is the
            // first to create it.
            MaxListeners = maxListeners;
            localWaitHandleId = -1;

            
            // Prevent asynchronous exceptions between initializing system resources and the try-finally block.
            // See http://msdn.microsoft.com/en-us/library/system.runtime.compilerservices.runtimehelpers.prepareconstrainedregions.aspx
            RuntimeHelpers.PrepareConstrainedRegions();
            
            registrationsName = GenerateRegistrationSharedMemoryFileName(name);
            registrationLockName = GenerateRegistrationLockName(name);

            // The mutex is created without initial ownership, so every caller must take it through
            // AcquireRegistrationMutex.
            registrationMutex = new Mutex(false, registrationLockName);

            try
            {
                AcquireRegistrationMutex();
                try
                {
                    // The mapping holds one Int32 count followed by up to maxListeners Int32 ids,
                    // so 1024 listeners need 4 + 1024 * 4 = 4100 bytes. A freshly created mapping
                    // is zero-filled, so the first reader sees a count of 0.
                    registrations = MemoryMappedFile.CreateOrOpen(registrationsName, 4 + maxListeners * 4, MemoryMappedFileAccess.ReadWrite, MemoryMappedFileOptions.None, HandleInheritability.None);
                    RegisterSelf();
                }
                finally
                {
                    ReleaseRegistrationMutex();
                }
            }
            catch
            {
                // Dispose releases whatever was already set up before the failure, and the
                // original exception is rethrown.
                Dispose();
                throw;
            }
        }

        public string Name { get; }
        public int MaxListeners { get; }

        public WaitHandle WaitHandle => localWaitHandle;

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;

            if (registrations != null)
            {
                UnregisterSelf();
            }
            registrationMutex.Dispose();
        }

        /// <summary>
        /// Trigger a notification on all listeners.
        /// </summary>
        /// <param name="suppressSelfHandler">If true, will not notify self.</param>
        public void Trigger(
            bool suppressSelfHandler = false)
        {
            // Start analogy from semaphore factory method pseudo code.
            // Removing a listener has changed the release pseudo code, requiring the acquire and release of a mutex.

            bool mustWrite = false;

            // Guard over registrations
            RuntimeHelpers.PrepareConstrainedRegions();
            AcquireRegistrationMutex();
            try
            {
                // The list is a private copy of the shared ids. It is only written back when
                // entries were pruned.
                var ids = ReadListenerIds();
                for (int i = 0; i < ids.Count;)
                {
                    var memberId = ids[i];

                    // If requested, will not notify self.
                    if (suppressSelfHandler && memberId == localWaitHandleId)
                    {
                        ++i;
                        continue;
                    }

                    EventWaitHandle waitHandle = null;
                    try
                    {
                        // The handle name is opened for this id. If the call had to create the
                        // event instead of opening an existing one, nobody holds it, which means
                        // the listener is gone and GetListenerWaitHandle returns null.
                        waitHandle = GetListenerWaitHandle(memberId, memberId == localWaitHandleId);
                        if (waitHandle == null)
                        {
                            // RemoveAt shifts the later ids down one place, so i is not advanced
                            // here; the next id now sits at the same index.
                            ids.RemoveAt(i);
                            mustWrite = true;
                            continue;
                        }
                        try
                        {
                            // Set passes own. Reset releases own. AutoResetEvent is used.
                            waitHandle.Set();

                        }
                        catch (ObjectDisposedException)
                        {
                            // Nothing to do, dead remote process's event.
                            // Next time around we will remove not valid listeners
                        }
                        ++i;
                    }
                    finally
                    {
                        // Only the handle opened for this pass is closed; the instance's own
                        // localWaitHandle stays open.
                        waitHandle?.Dispose();
                    }
                }

                if (mustWrite)
                {
                    // Stale ids found during this pass are written back while the mutex is still
                    // held, so no registration made meanwhile can be overwritten.
                    WriteListenerIds(ids);
                }
            }
            finally
            {
                ReleaseRegistrationMutex();
            }
        }

        private const int EventHandleNameMaxLength = 256;

        private readonly MemoryMappedFile registrations;
        
        private readonly string registrationLockName;
        private readonly string registrationsName;

        private int localWaitHandleId;
        private bool disposed;
        private EventWaitHandle localWaitHandle;
        private readonly Mutex registrationMutex;
        private static string EnsureLessThanOrEqualMaxLength(string eventHandleName)
        {
            if (eventHandleName.Length > EventHandleNameMaxLength)
            {
                eventHandleName = eventHandleName.Substring(0, EventHandleNameMaxLength);
            }
            return eventHandleName;
        }

        private static string GenerateRegistrationLockName(string name)
        {
            // The "Local\" prefix places the object in the current session's namespace, so only
            // programs in the same session share it.
            return EnsureLessThanOrEqualMaxLength("Local\\registration.lock." + name);
        }

        private static string GenerateRegistrationSharedMemoryFileName(string name)
        {
            return EnsureLessThanOrEqualMaxLength("Local\\shared.memory." + name);
        }

        private static string GenerateRegistrationWaitHandleName(string name, int memberId)
        {
            // The id is appended directly after the name without a separator, so name "a" with id
            // 12 gives "Local\wait.handle.a12".
            return EnsureLessThanOrEqualMaxLength("Local\\wait.handle." + name + memberId.ToString());
        }

        private void AcquireRegistrationMutex()
        {
            try
            {
                // This blocks until no other instance in any process is reading or writing the
                // shared id list.
                registrationMutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
                // The other thread that held this mutex might have crashed.
            }
        }

        private void ReleaseRegistrationMutex()
        {
            registrationMutex.ReleaseMutex();
        }

        /// <summary>
        /// Called only from the constructor, while lock is held.
        /// </summary>
        private void RegisterSelf()
        {            
            var ids = ReadListenerIds();

            long capacity;
            using (var accessor = registrations.CreateViewAccessor())
            {
                capacity = accessor.Capacity;
            }

            // Max number of listeners check
            if (ids.Count >= MaxListeners || sizeof(Int32) * ((long)ids.Count + 2) > capacity)
            {
                throw new InvalidOperationException("Cannot register self with SharedEvent - no more room in the shared memory's registration list. Increase 'MaxListeners'.");
            }

            // Acquire free id.
            localWaitHandleId = GenerateNextId(ids);

            // Create own wait handle.
            localWaitHandle = GetListenerWaitHandle(localWaitHandleId, true);

            // Register own Id.
            ids.Add(localWaitHandleId);
            // The list is kept sorted so ids are stored in ascending order. That puts the highest
            // id last.
            ids.Sort();

            // Save compressed list.
            WriteListenerIds(ids);
        }

        private int GenerateNextId(List<int> ids)
        {
            if (ids?.Count > 0)
            {
                // Ids only grow from the current maximum, for example [0, 3] gives 4. A gap left
                // by a removed listener is not reused while a higher id is still registered.
                return ids.Max() + 1;
            }
            
            return 0;
        }

        private EventWaitHandle GetListenerWaitHandle(
            int memberId,
            bool localWaitHandle)
        {
            EventWaitHandle result = null;

            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                result = new EventWaitHandle(
                    false, 
                    EventResetMode.AutoReset, 
                    GenerateRegistrationWaitHandleName(Name, memberId),
                    out bool createdNew);

                // Only the local instance may bring its event into existence. For any other id, a
                // newly created event proves the owning process no longer keeps it open, so it is
                // closed again and reported as null.
                if (!localWaitHandle)
                {
                    if (createdNew)
                    {
                        // Listener handle was newly created, so it must have not been initialized.
                        // Not able to receive events from a listener that has not acquired it first.
                        result.Dispose();
                        result = null;
                    }
                }

                return result;
            }
            catch
            {
                result?.Dispose();
                throw;
            }
        }

        private void UnregisterSelf()
        {
            RuntimeHelpers.PrepareConstrainedRegions();
            AcquireRegistrationMutex();
            try
            {
                var ids = ReadListenerIds();
                // An id of -1 means registration never completed, so there is nothing of ours to
                // remove.
                if(localWaitHandleId != -1 && ids.Contains(localWaitHandleId))
                {
                    ids.Remove(localWaitHandleId);
                }

                if (localWaitHandle != null)
                {
                    localWaitHandle.Dispose();
                    localWaitHandle = null;
                }

                // The list is written back even if this id was absent, which leaves the stored
                // count consistent with the list just read.
                WriteListenerIds(ids);
                registrations?.Dispose();
            }
            finally
            {
                ReleaseRegistrationMutex();
            }
        }

        private List<int> ReadListenerIds()
        {
            // Memory layout:
            // Int32 registration count 
            // Int32[registrationCount] the Ids

            var offset = 0;

            int[] ids;
            using (var accessor = registrations.CreateViewAccessor())
            {
                // The stored count decides how many ids are read. It must never exceed the room
                // given at creation.
                var registrationCount = accessor.ReadInt32(offset);
                offset += sizeof(Int32);

                ids = new int[registrationCount];
                accessor.ReadArray<Int32>(offset, ids, 0, registrationCount);
                offset += sizeof(Int32) * registrationCount;
            }

            return new List<int>(ids);
        }

        private void WriteListenerIds(List<int> listenerIds)
        {
            // Memory layout:
            // Int32 registration count 
            // Int32[registrationCount] the Ids

            var offset = 0;

            using (var accessor = registrations.CreateViewAccessor())
            {
                accessor.Write(offset, listenerIds.Count);
                offset += sizeof(Int32);

                foreach (var id in listenerIds)
                {
                    accessor.Write(offset, id);
                    offset += sizeof(Int32);
                }
            }
        }
    }
}
