/*
 * Base wrapper for a native PDF object pointer. The pointer starts as null and is released through
 * ReleaseObject on Dispose, Cleanup or the non-disposing path.
 */
using System;
using System.Drawing.Imaging;

namespace PDF
{
    public partial class Object : IDisposable
    {
        private unsafe CPdfObject* m_pObject;

        /// <summary>
        /// Starts with a null native pointer, so GetObject returns null until the pointer is
        /// assigned.
        /// </summary>
        protected unsafe Object() : base()
        {
            m_pObject = null;
        }

        private void Cleanup()
        {
            ReleaseObject();
        }

        internal unsafe CPdfObject* GetObject()
        {
            return m_pObject;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseObject();
            }
            else
            {
                ReleaseObject();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
    }
}
