/*
 * Bit flags that show an avatar, a chain, both (0b11) or neither.
 */
using System;

namespace OfficeSuite.Mail.Wpf.Controls;

[Flags]
public enum AvatarChainVisibility
{
    None = 0,
    Avatar = 0b1,
    Chain = 0b10
}
