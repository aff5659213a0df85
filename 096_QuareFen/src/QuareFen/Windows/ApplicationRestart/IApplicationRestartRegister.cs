/*
 * Declares registering for restart, with or without command-line arguments, unregistering again,
 * and reading the stored restart parameters back.
 */
namespace QuareFen.Windows.ApplicationRestart;

public interface IApplicationRestartRegister
{
    void Register();
    void Register(string commandLineArguments);
    void Unregister();
    string GetRestartParameters();
}
