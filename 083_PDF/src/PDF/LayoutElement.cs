/*
 * Base wrapper for every layout element. It holds the native element pointer that subclasses
 * reinterpret as their own types, defines identity as pointer equality, and releases the native
 * element through ReleaseElement on Dispose, Cleanup or the non-disposing path. Each native call
 * is followed by GC.KeepAlive(this), so the wrapper stays reachable until that call returns.
 */
using System;

namespace PDF
{
    public partial class LayoutElement : IDisposable
    {
        private unsafe CPdfLayoutElement* m_pLayoutElement;

        internal unsafe CPdfLayoutElement* PdfLayoutElement
        {
            get { return m_pLayoutElement; }
        }

        private void Cleanup()
        {
            ReleaseElement();
        }

        /// <summary>
        /// Two wrappers are equal only when they have the exact same runtime type and point at the
        /// same native element. A PathLayout and a BlockLayoutElement over one pointer compare
        /// unequal.
        /// </summary>
        public override unsafe bool Equals(object other)
        {
            if ((other != null) && (other.GetType() == GetType()))
            {
                var rhs = (LayoutElement) other;
                var result = m_pLayoutElement == rhs.m_pLayoutElement;
				GC.KeepAlive(this);
				return result;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Null on the left equals only null on the right; otherwise Equals decides, and it returns
        /// false when the right side is null.
        /// </summary>
        public static bool operator ==(LayoutElement l, LayoutElement r)
        {
            if (Object.ReferenceEquals(l, null))
            {
                return Object.ReferenceEquals(r, null);
            }
            return l.Equals(r);
        }

        public static bool operator !=(LayoutElement l, LayoutElement r)
        {
            if (Object.ReferenceEquals(l, null))
            {
                if (!Object.ReferenceEquals(r, null))
                {
                    return true;
                }
            }
            else if (!Object.ReferenceEquals(r, null))
            {
                return !l.Equals(r);
            }
            else
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any failure code from the native call goes to Error.ThrowIfError before the keep-alive.
        /// </summary>
        public unsafe void Focus()
        {
            Error.ThrowIfError(Module1.iun(m_pLayoutElement));
			GC.KeepAlive(this);
		}

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseElement();
            }
            else
            {
                ReleaseElement();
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
