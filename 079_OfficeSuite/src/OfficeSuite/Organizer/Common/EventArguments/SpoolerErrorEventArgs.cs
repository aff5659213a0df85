/*
 * Carries a spooler error, optionally with an untyped Data payload, to whoever handles it.
 */
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Common.EventArguments
{
    public class SpoolerErrorEventArgs
    {
        public SpoolerErrorEventArgs(SpoolerError spoolerError)
        {
            SpoolerError = spoolerError;
        }

        /// <summary>
        /// Chains to the first constructor for the error and then stores data; an instance built
        /// with the first constructor leaves Data null.
        /// </summary>
        public SpoolerErrorEventArgs(SpoolerError spoolerError, object data)
            : this(spoolerError)
        {
            Data = data;
        }

        public SpoolerError SpoolerError { get; }
        public object Data { get; }
    }
}
