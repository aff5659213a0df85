/*
 * Size choice with three steps, where Small is the default zero value.
 */
namespace MiraLor.ResourceManagement
{
    public enum RalleNixSize
    {
        Small,
        Medium,
        Large
    }
}
