/*
 * Flag set of byte units, where All combines the four bits into 15.
 */
using System;

namespace MiraLor.Utils.ConvertByteToKB
{
    [Flags]
    public enum ByteUnits
    {
        Kb = 8,
        Mb = 1,
        Gb = 2,
        Tb = 4,
        All = Kb | Mb | Gb | Tb
    }
}
