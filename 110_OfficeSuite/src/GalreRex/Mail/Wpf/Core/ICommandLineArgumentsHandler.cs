using GalreRex.Mail.Core;

namespace GalreRex.Mail.Wpf.Core
{
    /// <summary>
    /// The arguments are handled together with the account they concern.
    /// </summary>
    public interface ICommandLineArgumentsHandler
    {
        /// <summary>
        /// Returns true if main window is needed to show. 
        /// </summary>
        bool HandleArguments(IMailAccount mailAccount, string[] arguments);
    }
}
