/*
 * Plain enumerations with explicit underlying types; DOGIF is a flags set whose nonzero values are
 * single bits, so they combine with bitwise OR, and FDAP is backed by uint.
 */
using GalreRex.Framework.Wpf.Controls.Callouts;
using System.Runtime.CompilerServices;

namespace GalreRex.Framework {
    public enum ADLT : int {
        RECENT,
        FREQUENT,
    }

    [System.Flags]
    public enum DOGIF : int {
        DEFAULT = 0,
        TRAVERSE_LINK = 1,
        NO_HDROP = 2,
        NO_URL = 4,
        ONLY_IF_ONE = 8,
    }

    public enum FDAP : uint {
        BOTTOM = 0,
        TOP = 1,
    }

    public enum FDEOR : int {
        DEFAULT,
        ACCEPT,
        REFUSE,
    }

    public enum FDESVR : int {
        DEFAULT,
        ACCEPT,
        REFUSE,
    }
}
