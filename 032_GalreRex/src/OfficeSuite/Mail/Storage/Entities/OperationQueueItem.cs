/*
 * Plain settable holder pairing an entity id with a string key and value.
 */
namespace OfficeSuite.Mail.Storage.Entities;

public class OperationQueueItem
{
    public int Id { get; set; }

    public int EntityId { get; set; }

    public string Key { get; set; }

    public string Value { get; set; }
}
