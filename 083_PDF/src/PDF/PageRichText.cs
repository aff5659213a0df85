using System;
using System.Drawing.Imaging;

namespace PDF
{
    public partial class PageRichText : IDisposable
    {
        private unsafe CPdfPageRichText* m_text;

        private void Cleanup()
        {
            ReleaseText();
        }

        /// <summary>
        /// The native length is cast to int.
        /// </summary>
        public unsafe int ContentLength
        {
            get {
                var result = (int) Module1.jhq(m_text);
				GC.KeepAlive(this);
				return result;
            }
        }

        /// <summary>
        /// Both branches release the native text, so finalization frees it just as Dispose does.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseText();
            }
            else
            {
                ReleaseText();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppresses finalization after release so the native text is not released again by
            // the finalizer.
            GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
    }
}
