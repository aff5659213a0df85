/*
 * Lets stored data bring itself up to date from an untyped earlier value.
 */
namespace MiraLor.FileSystemInteractions
{
    internal interface IUpgradeableData
    {
        void UpgradeFrom(object data);
    }
}
