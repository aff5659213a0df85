/*
 * Try-pattern lookup of a tip view model by integer step, reporting success as a bool.
 */
namespace MiraLor.Controls.Dialogs.TipOfTheDay
{
    public interface ITipsOfTheDay
    {
        bool TryGetTipOfTheDay(int step, out TipOfTheDayViewModel tipOfTheDay);
    }
}
