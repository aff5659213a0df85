/*
 * Flag telling whether the old monetization images should be used.
 */
namespace MiraLor.TagManager.Providers;

public interface IUseOldMonetizationImages
{
    bool UseOldMonetizationImages { get; }
}
