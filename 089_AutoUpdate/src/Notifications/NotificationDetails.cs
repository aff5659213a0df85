/*
 * Holds the text a notification shows and the link it opens. The base class requires a title and
 * content and leaves the logo and action URL optional. The toast subclass adds buttons, tap
 * arguments and an image for Windows toasts.
 */
using System;
using System.Collections.Generic;

namespace AutoUpdate.Notifications
{
    public class NotificationDetails
    {
        public NotificationDetails(string title, string content)
        {
            // Null, empty and whitespace-only values all throw here, so Title and Content are
            // never blank once an object is constructed.
            if (string.IsNullOrWhiteSpace(title))
            {
                throw new ArgumentNullException(nameof(title));
            }

            if (string.IsNullOrWhiteSpace(content))
            {
                throw new ArgumentNullException(nameof(content));
            }

            Title = title;
            Content = content;
        }

        public string Title { get; private set; }

        public string Content { get; private set; }

        public string Logo { get; set; }

        public string ActionUrl { get; set; }
    }

    public class ToastNotificationDetails : NotificationDetails
    {
        public ToastNotificationDetails(string title, string content) : base(title, content)
        {
        }

        public IEnumerable<ToastAction> ToastActions { get; set; }

        public string NotificationTapArgs { get; set; }

        public string Image { get; set; }
    }
}
