using System;
using System.Collections.Generic;

namespace MiraLor.Controls.Dialogs.TipOfTheDay
{
    /// <summary>
    /// A program's tips, by step: the tip of a step is made when it is asked for.
    /// </summary>
    public abstract class TipsOfTheDaysBase : ITipsOfTheDay
    {
        public abstract Dictionary<int, Func<TipOfTheDayViewModel>> Tips { get; }

        public bool TryGetTipOfTheDay(int step, out TipOfTheDayViewModel tipOfTheDay)
        {
            if (Tips.TryGetValue(step, out Func<TipOfTheDayViewModel> createTip))
            {
                tipOfTheDay = createTip();
                return true;
            }

            tipOfTheDay = null;
            return false;
        }
    }
}
