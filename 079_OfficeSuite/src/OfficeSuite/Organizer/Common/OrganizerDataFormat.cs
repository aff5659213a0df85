/*
 * Pairs a numeric format id with its name; both are read-only.
 */
namespace OfficeSuite.Organizer.Common;

public class OrganizerDataFormat
{
    public OrganizerDataFormat(int id, string name)
    {
        Id = id;
        Name = name;
    }

    public int Id { get; }
    public string Name { get; }
}
