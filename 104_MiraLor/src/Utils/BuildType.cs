/*
 * Build kinds, with Production as zero.
 */
namespace MiraLor.Utils;

public enum BuildType
{
    Production = 0,
    Test = 1,
    Experimental = 2,
    Night = 3
}
