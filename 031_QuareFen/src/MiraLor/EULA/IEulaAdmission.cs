/*
 * Contract with a nullable accepted EULA version, a display check and an update method that
 * returns bool.
 */
namespace MiraLor.EULA;

public interface IEulaAdmission
{
    int? AcceptedEulaVersion { get; }
    bool ShouldDisplay();

    bool UpdateAcceptedEulaVersion();
}
