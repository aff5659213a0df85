/*
 * Carries the raw reply text that could not be decoded; ToString puts it before the base text, and
 * the second constructor keeps the parse failure as inner exception.
 */
using System;

namespace MiraLor.BrivoVia.Errors
{
    public class BadResponseException : BrivoViaException
    {
        public readonly string Response;

        public BadResponseException(string response)
        {
            this.Response = response;
        }


        public BadResponseException(string response, Exception parseError)
            : base(string.Empty, parseError)
        {
            this.Response = response;
        }

        public override string ToString()
        {
            return "Bad response \"" + Response + "\"\n" + base.ToString();
        }
    }
}
