/*
 * Line dash styles. LD_NOT_SET is -1, so LD_SOLID is 0 and is the default value.
 */
namespace PDFCommon.ViewModels
{
    public enum LineDashType
    {
        LD_NOT_SET = -1,
        LD_SOLID,
        LD_SYS_DASH,
        LD_SYS_DOT,
        LD_SYS_DASH_DOT,
        LD_SYS_DASH_DOT_DOT,
        LD_DOT,
        LD_DASH,
        LD_LONG_DASH,
        LD_DASH_DOT,
        LD_LONG_DASH_DOT,
        LD_LONG_DASH_DOT_DOT
    }
}
