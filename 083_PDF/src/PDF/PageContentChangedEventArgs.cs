/*
 * Event data with two flags set at construction. They tell handlers whether the page background
 * changed and whether the foreground element changed, and both may be true at once.
 */
using System;

namespace PDF
{
    public class PageContentChangedEventArgs : EventArgs
    {
        bool mBackgroundChanged;
        bool mForegroundElementChanged;

        public PageContentChangedEventArgs(bool background, bool foreground)
        {
            mBackgroundChanged = background;
            mForegroundElementChanged = foreground;
        }

        public bool IsBackgroundChanged
        {
            get { return mBackgroundChanged; }
        }

        public bool IsForegroundElementChanged
        {
            get { return mForegroundElementChanged; }
        }
    }
}
