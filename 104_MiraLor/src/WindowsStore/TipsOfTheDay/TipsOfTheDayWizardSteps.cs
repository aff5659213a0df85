/*
 * nameof makes the constant equal to its own name, "TipOfTheDay", fixed at compile time.
 */
namespace MiraLor.WindowsStore.TipsOfTheDay;

#nullable enable

public static class TipsOfTheDayWizardSteps
{
    public const string TipOfTheDay = nameof(TipOfTheDay);
}
