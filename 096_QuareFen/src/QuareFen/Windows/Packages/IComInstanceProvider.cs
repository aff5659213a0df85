/*
 * Creates an instance of a requested reference type T.
 */
namespace QuareFen.Windows.Packages;

public interface IComInstanceProvider
{
    T CreateInstance<T>() where T : class;
}
