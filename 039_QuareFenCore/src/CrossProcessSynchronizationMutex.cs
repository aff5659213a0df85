using System;
using System.Security.AccessControl;
using System.Threading;

namespace QuareFen.Core
{
    public class CrossProcessSynchronizationMutex : IDisposable
    {
        private bool mutexAcquired;
        private bool createdNew;
        private readonly Mutex mutex;

        /// <summary>
        /// Initializes a new named instance of the <see cref="T:System.Threading.Mutex"/> class, not initially owned by the calling thread.
        /// </summary>
        /// <param name="name">The name of the system mutex.</param>
        public CrossProcessSynchronizationMutex(string name)
        {
            this.mutex = new Mutex(false, name, out createdNew);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Threading.Mutex"/> class, specifying the name of the mutex and access control security.
        /// </summary>
        /// <param name="name">The name of the system mutex.</param>
        /// <param name="mutexSecurity">A Security.AccessControl.MutexSecurity object that represents the access control security to apply to the named system mutex.</param>
        public CrossProcessSynchronizationMutex(string name, MutexSecurity mutexSecurity)
        {
            this.mutex = new Mutex(false, name, out createdNew, mutexSecurity);
        }

        /// <summary>
        /// Specifies whether this instance created a new instance i.e. name of the mutex does not exist yet.
        /// </summary>
        public bool CreatedNew
        {
            get
            {
                return createdNew;
            }
        }

        /// <summary>
        /// Blocks the current thread until the current System.Threading.Mutex receives a signal, 
        /// using a 32-bit signed integer to specify the time interval in milliseconds.
        /// </summary>
        /// <param name="millisecondsTimeout">The number of milliseconds to wait, or System.Threading.Timeout.Infinite (-1) to wait indefinitely</param>
        /// <returns>true if the current instance receives a signal; otherwise, false.</returns>
        public bool WaitOne(int millisecondsTimeout = Timeout.Infinite)
        {
            try
            {
                mutexAcquired = mutex.WaitOne(millisecondsTimeout);
            }
            catch (AbandonedMutexException)
            {
                mutexAcquired = true;
            }

            return mutexAcquired;
        }


        /// <summary>
        /// Releases the System.Threading.Mutex once.
        /// </summary>
        /// <remarks>
        /// Releasing the mutex more times than it was acquired is not allowed.
        /// </remarks>
        /// <returns>true on success; othewise false</returns>
        public bool ReleaseMutex()
        {
            bool success = true;

            try
            {
                mutex.ReleaseMutex();
            }
            catch (ApplicationException)
            {
                success = false;
            }
            catch (ObjectDisposedException)
            {
                success = false;
            }
            finally
            {
                mutexAcquired = false;
            }

            return success;
        }

        /// <summary>
        /// Releases all resources used by this System.Threading.WaitHandle.
        /// </summary>
        public void Dispose()
        {
            if (mutex != null)
            {
                // is the mutex acquired? If so, release it
                if (mutexAcquired)
                {
                    mutex.ReleaseMutex();
                }

                // now safe to delete the mutex
                mutex.Dispose();
            }
        }
    }
}
