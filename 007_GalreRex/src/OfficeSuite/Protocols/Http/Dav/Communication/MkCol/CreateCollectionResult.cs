/*
 * Outcome of a collection creation: only whether it succeeded.
 */
namespace OfficeSuite.Protocols.Http.Dav.Communication.MkCol;

public class CreateCollectionResult
{
    public bool Succeeded { get; set; }
}
