using System;
using Quarefen.PublisherStorage.Data;

namespace Quarefen.PublisherStorage.EventArguments
{
    /// <summary>The publisher settings as they stand after a change.</summary>
    public class PublisherSetttingsEventArgs : EventArgs
    {
        public PublisherSetttingsEventArgs(PublisherSettings settings)
        {
            Settings = settings;
        }

        public PublisherSettings Settings { get; }
    }
}
