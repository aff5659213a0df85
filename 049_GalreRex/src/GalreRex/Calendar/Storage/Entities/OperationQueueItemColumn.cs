using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Storage.Entities;

/// <summary>
/// Possible names of columns defined in the IOperationQueueItemData entity. Each member is one bit,
/// so Id through Value are 0x1, 0x2, 0x4 and 0x8.
/// </summary>
public enum OperationQueueItemColumn : ulong
{
    /// <summary>
    /// Column holding the value of <see cref="IOperationQueueItemData.Id"/> property.
    /// </summary>
    [ColumnType(typeof (ulong), false)]
    Id = 0x00000001,

    /// <summary>
    /// Column holding the value of <see cref="IOperationQueueItemData.EntityId"/> property.
    /// </summary>
    [ColumnType(typeof (ulong), false)]
    EntityId = 0x00000002,

    /// <summary>
    /// Column holding the value of <see cref="IOperationQueueItemData.Key"/> property.
    /// </summary>
    [ColumnType(typeof (string), false)]
    Key = 0x00000004,

    /// <summary>
    /// Column holding the value of <see cref="IOperationQueueItemData.Value"/> property.
    /// </summary>
    [ColumnType(typeof (string), false)]
    Value = 0x00000008,
}
