using OfficeSuite.BrivoVia.Exceptions;

namespace MiraLor.Exceptions;

/// <summary>
/// Catch this exception if user asks to cancel and we don't want to show error messages
/// </summary>
public class BrivoViaCanceled : BrivoViaException
{
}
