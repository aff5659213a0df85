/*
 * Bit flags for registry change notification; each value is a power of two, so combinations add
 * up, for example Key|Value is 5.
 */
using Microsoft.Win32;
using System;

namespace MiraLor
{
    [Flags]
    public enum RegChangeNotifyFilter
    {
        Key = 1,
        Attribute = 2,
        Value = 4,
        Security = 8
    }
}
