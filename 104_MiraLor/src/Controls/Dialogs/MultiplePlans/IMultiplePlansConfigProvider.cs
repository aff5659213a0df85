/*
 * Gives the multiple-plans configuration to dialogs on request.
 */
using OfficeSuite.TagManager.MultiplePlans;

namespace MiraLor.Controls.Dialogs.MultiplePlans;

public interface IMultiplePlansConfigProvider
{
    MultiplePlansConfiguration GetMultiplePlansConfig();
}
