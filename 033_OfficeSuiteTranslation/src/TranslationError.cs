/*
 * Exception carrying a TranslationErrorReason; Message reads "Reason: ServerError, Message: x" for
 * reason ServerError and description "x".
 */
using System;

namespace OfficeSuite.Translation
{
    public class TranslationError : Exception
    {
        public readonly TranslationErrorReason Reason;

        public TranslationError(TranslationErrorReason reason, string description) : base(description)
        {
            Reason = reason;
        }

        public override string Message => $"Reason: {Reason}, Message: {base.Message}";
    }
}
