/*
 * Holds a native text pointer and, once a loading task has finished, wraps that pointer in a Text
 * object, or returns null when the pointer is unset. A faulted task rethrows its exception.
 * Dispose and Destroy both go through Release.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace PDF
{
    internal partial class PageTextWrapper : IDisposable
    {
        private unsafe CPdfText* m_pText;

        public unsafe Text OnContentLoaded(Task task)
        {
            if (task.IsFaulted)
            {
                // task.Exception is already an AggregateException, so the thrown exception nests
                // it one level deeper.
                Exception[] exceptions = new Exception[1] { task.Exception };
                throw new AggregateException(exceptions);
            }
            CPdfText *text = m_pText;
            if (text != null)
            {
                return new Text(text);
            }
            return null;
        }

        void Destroy()
        {
            Release();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Release();
                return;
            }
            Release();
        }


        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            // Keeps this object reachable until disposal has finished.
            GC.KeepAlive(this);
        }
    }
}
