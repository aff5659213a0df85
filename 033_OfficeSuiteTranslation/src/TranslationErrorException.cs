/*
 * Exception for every translation failure, tagged with a TranslationErrorReason and, for failures
 * the service reports, the service's error code.
 */
namespace OfficeSuite.Translation
{
    using System;

    public class TranslationErrorException : Exception
    {
        public readonly TranslationErrorReason Reason;

        /// <summary>
        /// The service's own error code, when the service reported the failure (Reason ServerError).
        /// </summary>
        public readonly OfficeSuite.BrivoVia.Data.Translation.TranslationError ServerError;

        public TranslationErrorException(TranslationErrorReason reason, string description)
            : base(description)
        {
            Reason = reason;
        }

        public TranslationErrorException(OfficeSuite.BrivoVia.Data.Translation.TranslationError serverError, string description)
            : this(TranslationErrorReason.ServerError, description)
        {
            ServerError = serverError;
        }

        /// <summary>
        /// Takes the inner exception's message as its description; with a null inner, base gets a
        /// null message and the framework's default text is used.
        /// </summary>
        public TranslationErrorException(TranslationErrorReason reason, Exception innerException)
            : base(innerException?.Message, innerException)
        {
            Reason = reason;
        }

        /// <summary>
        /// Prefixes the reason: Reason DocumentIsProtected with "Document is protected." gives
        /// "Reason: DocumentIsProtected, Message: Document is protected.", and this full text is
        /// what the view model sends to analytics.
        /// </summary>
        public override string Message => $"Reason: {Reason}, Message: {base.Message}";
    }
}
