namespace OfficeSuite.Translation
{
    using System;

    public class TranslationErrorException : Exception
    {
        public readonly TranslationErrorReason Reason;

        public TranslationErrorException(TranslationErrorReason reason, string description)
            : base(description)
        {
            Reason = reason;
        }

        public TranslationErrorException(TranslationErrorReason reason, Exception innerException)
            : base(innerException?.Message, innerException)
        {
            Reason = reason;
        }

        /// <summary>
        /// Message prefixes the reason, so callers that log e.Message also see it.
        /// </summary>
        public override string Message => $"Reason: {Reason}, Message: {base.Message}";
    }
}
