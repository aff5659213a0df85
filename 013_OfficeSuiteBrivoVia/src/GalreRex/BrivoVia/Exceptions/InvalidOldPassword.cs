/*
 * Exception type deriving from BrivoViaException, adding nothing beyond a parameterless
 * constructor.
 */
using OfficeSuite.BrivoVia.Exceptions;

namespace GalreRex.BrivoVia.Exceptions
{
    public class InvalidOldPassword : BrivoViaException
    {
        public InvalidOldPassword() { }
    }
}
