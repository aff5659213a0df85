namespace MiraLor.ApplicationLifetime
{
    /// <summary>
    /// Extends IMainWindowActivity, so implementers must also provide the activation events.
    /// </summary>
    public interface IApplicationLifetime : IMainWindowActivity
    {
        /// <summary>
        /// Perform a standard shutdown. 
        /// </summary>
        void Shutdown();
    }
}
