/*
 * A binding that can be disconnected through Detach.
 */
namespace OfficeSuite.Framework.Wpf.Bindings;

public interface IBinding
{
    void Detach();
}
