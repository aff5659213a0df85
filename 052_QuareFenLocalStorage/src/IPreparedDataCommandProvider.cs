/*
 * Returns a DataCommand for a given DataCommandType member.
 */
namespace QuareFen.LocalStorage
{
    internal interface IPreparedDataCommandProvider
    {
        DataCommand GetDataCommand(DataCommandType dataCommandType);
    }
}
