using CommonServiceLocator;
using OfficeSuite.Settings;

namespace MiraLor.Banderols.UI.PossibleDataLossBanderol;

/// <summary>
/// Whether the warning that a CSV file may lose data when saved is turned off: the PossibleDataLossIsDisabled setting
/// of the application's settings repository.
/// </summary>
public class PossibleDataLossBanderolSettngs
{
    private readonly IApplicationSettingsRepository applicationSettingsRepository;

    public PossibleDataLossBanderolSettngs()
    {
        applicationSettingsRepository = ServiceLocator.Current.GetInstance<IApplicationSettingsRepository>();
    }

    public bool IsDisabled
    {
        get => applicationSettingsRepository.Read<IPossibleDataLossSettings>().PossibleDataLossIsDisabled;
        set => applicationSettingsRepository.Write(settings => settings.PossibleDataLossIsDisabled = value);
    }
}
