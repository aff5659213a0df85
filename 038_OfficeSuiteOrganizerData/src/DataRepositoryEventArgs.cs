/*
 * An empty class with no members; its instances carry no data.
 */
namespace OfficeSuite.Organizer.Data;

public class DataRepositoryEventArgs { }
