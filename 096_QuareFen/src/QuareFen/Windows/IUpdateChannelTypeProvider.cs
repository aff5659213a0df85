/*
 * Reports the update channel; UpdateChannelType starts at 1, so a default value of 0 matches
 * neither Release nor Beta.
 */
namespace QuareFen.Windows;


public interface IUpdateChannelTypeProvider
{
    UpdateChannelType GetUpdateChannelType();
}
public enum UpdateChannelType
{
    Release = 1,
    Beta = 2
}
