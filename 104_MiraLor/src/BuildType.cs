/*
 * Lists four build kinds with explicit integer values zero through three.
 */
namespace MiraLor
{
    public enum BuildType
    {
        Production = 0,
        Test = 1,
        Experimental = 2,
        Night = 3
    }
}
