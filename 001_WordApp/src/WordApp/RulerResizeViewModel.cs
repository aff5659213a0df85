/*
 * Specialises TableResizeViewModel only through its constructors. The parameterless one passes
 * null as the commit action.
 */
namespace WordApp
{
    using System;
    using System.Windows;
    using quarefen.wordbe;

    public class RulerResizeViewModel : TableResizeViewModel
    {
        public RulerResizeViewModel() : base(null)
        {
        }

        public RulerResizeViewModel(Action<TableResizeViewModel> commitAction) : base(commitAction)
        {
        }
    }
}
