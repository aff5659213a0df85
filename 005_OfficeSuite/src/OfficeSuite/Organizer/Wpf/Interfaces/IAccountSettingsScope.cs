/*
 * Disposable scope that hands out a connection tester for each server type.
 */
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Organizer.Wpf.Interfaces;

public interface IAccountSettingsScope : System.IDisposable
{
    IConnectionTester GetConnectionTester(ServerType serverType);
}
