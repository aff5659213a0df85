/*
 * Contract whose single Localize method returns a string without arguments.
 */
namespace QuareFen.Core.Contracts.Interfaces;

public interface ILocalization
{
    string Localize();
}
