/*
 * Names each prepared database command, so a caller can request one through
 * IPreparedDataCommandProvider.GetDataCommand by member instead of holding the command text.
 */
namespace QuareFen.LocalStorage
{
    internal enum DataCommandType
    {
        /// <summary>
        /// Explicit values keep each member's number fixed even if members are reordered or new
        /// ones are inserted.
        /// </summary>
        ReadIdCategoryIdAndNameWithIdGreaterThan = 0,
        ReadKeyValuesWithVersionIdGreaterThan = 1,
        ReadIdAndVersionIdHavingVersionIdGreaterThan = 2,
        TryReadValueAndVersionIdById = 3,
        TryReadManyValueAndVersionIdByIds = 4,
        ReadAll = 5,
        ExistsByIdAndVersionId = 6,
        /// <summary>
        /// Updates and removals come in variants by concurrency mode, Optimistic or None, and
        /// updates also by whether the new value is null.
        /// </summary>
        UpdateValueByIdConcurrenceControlOptimistic = 7,
        UpdateValueByIdWithNullValueConcurrenceControlOptimistic = 8,
        UpdateValueByIdConcurrencyControlNone = 9,
        UpdateValueByIdWithNullValueConcurrencyControlNone = 10,
        UpdateValueByKeyConcurrencyControlNone = 11,
        UpdateValueByKeyWithNullValueConcurrencyControlNone = 12,
        ReadIdByKey = 13,
        RemoveKeyValueByIdConcurrenceControlOptimistic = 14,
        RemoveKeyValueByKeyConcurrenceControlNone = 15,
        RemoveKeyValueByIdConcurrenceControlNone = 16,
        InsertOrReviveDeletedByKey = 17,
        InsertConcurrencyControlOptimistic = 18,
        ReadIsDeletedAndVersionId = 19,
        ReadVersionId = 20,
        ReadCategoriesWithIdGreaterThan = 21,
        InsertCategory = 22,
    }
}
