/*
 * Identifies a stored entry by a name and a category, compared by value.
 */
namespace QuareFen.LocalStorage
{
    public record Key(string Name, string Category);
}
