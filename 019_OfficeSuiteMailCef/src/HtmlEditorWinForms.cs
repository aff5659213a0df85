/*
 * Hosts an HTML editor in a CEF browser that acts as its own drag handler. When files are dragged
 * in, it either cancels the drag or passes a copy of the file names to FileListDragStart
 * subscribers on the WPF dispatcher. In every other case it leaves the drag to default handling.
 * Focus is reported only when a caller invokes RaiseGotFocus.
 */
using CefSharp;
using CefSharp.Enums;
using OfficeSuite.Cef;
using OfficeSuite.Mail.Common.EventArguments;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace OfficeSuite.Mail.Cef
{
    public class HtmlEditorWinForms : CefWebBrowser, IDragHandler, IFocusable
    {
        public event EventHandler<FileListDragStartEventArgs> FileListDragStart;

        public event EventHandler<EventArgs> FocusAcquired;

        public event EventHandler<MailMessageListDroppedEventArgs> MailMessagesDropped;

        /// <summary>
        /// When false, OnDragEnter cancels file drags and raises no event; it defaults to true.
        /// </summary>
        public bool AllowFileDrop = true;

        public HtmlEditorWinForms(IRequestContext requestContext)
            : base(string.Empty, requestContext)
        {
            // Registers this instance so CefSharp routes drag callbacks to OnDragEnter and
            // OnDraggableRegionsChanged.
            DragHandler = this;
        }

        public void RaiseGotFocus()
        {
            FocusAcquired?.Invoke(this, EventArgs.Empty);
        }

        public virtual bool OnDragEnter(IWebBrowser browserControl, IBrowser browser, IDragData dragData, DragOperationsMask mask)
        {
            // Only drags carrying file names whose first entry is not "temp.tmp" are inspected;
            // anything else gets default handling.
            if (dragData.FileNames.Count > 0 && dragData.FileNames[0] != "temp.tmp")
            {
                // Returning true tells CefSharp to cancel the drag.
                if (AllowFileDrop == false)
                    return true;

                List<string> fileList = null;
                if (dragData.FileNames?.Count() > 0)
                {
                    fileList = dragData.FileNames.ToList();
                }
                else if (!string.IsNullOrEmpty(dragData.FileName))
                {
                    fileList = new List<string>();
                    fileList.Add(dragData.FileName);
                }

                if (fileList != null)
                {
                    // Queued asynchronously at Send priority, so subscribers run on the WPF
                    // dispatcher thread while this callback returns at once.
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        FileListDragStart?.Invoke(this, new FileListDragStartEventArgs() { Files = fileList });
                    },
                    DispatcherPriority.Send);
                }
                // False lets CEF handle the drag normally even after the event is queued.
                return false;
            }

            return false;
        }

        public void OnDraggableRegionsChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IList<DraggableRegion> regions)
        {
        }
    }
}
