/*
 * Callback signature that receives the new data value after a change.
 */
namespace MiraLor.FileSystemInteractions
{
    internal delegate void DataChangedDelegate<T>(T newData);
}
