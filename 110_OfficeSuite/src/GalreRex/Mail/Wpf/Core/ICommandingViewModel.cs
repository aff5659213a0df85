namespace GalreRex.Mail.Wpf.Core
{
    // Defines a general contract to be used when viewmodel is hosted as a dialog within a window  
    // and uses WindowCommands as the buttons to reflect the validity of its state.
    public interface ICommandingViewModel<T>
    {
        /// <summary>
        /// Set by the host window so the view model can update the state of its buttons.
        /// </summary>
        T WindowCommands { get; set; }
    }
}
