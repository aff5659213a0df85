/*
 * Parameterless error type carrying no message or data of its own.
 */
namespace MiraLor.BrivoVia.Errors
{
    public class BrivoViaCanceled : BrivoViaException
    {
        public BrivoViaCanceled()
        {
        }
    }
}
