/*
 * Holds one state value, fixed at construction and read-only afterward.
 */
namespace OfficeSuite.Organizer.Core.Models;
public class Memento<T>
{
    public Memento(T state)
    {
        State = state;
    }
    public T State { get; }
}
