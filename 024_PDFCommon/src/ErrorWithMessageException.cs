using System;
using System.Windows;

namespace PDFCommon
{
    /// <summary>
    /// An error whose message is the localized text that the application's resources hold under a message id.
    /// </summary>
    public class ErrorWithMessageException : Exception
    {
        public ErrorWithMessageException(ResourceDictionary resources, string messageId)
            : base(resources?[messageId] as string ?? messageId)
        {
        }
    }
}
