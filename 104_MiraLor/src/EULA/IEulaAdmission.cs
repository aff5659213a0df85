/*
 * Tracks the accepted EULA version, which may be null, and decides whether to show the EULA.
 */
namespace MiraLor.EULA
{
    public interface IEulaAdmission
    {
        int? AcceptedEulaVersion { get; }

        bool ShouldDisplay();

        bool UpdateAcceptedEulaVersion();
    }
}
