/*
 * POP3 deletion choices with fixed values 0, 1 and 2, so stored numbers stay valid even if members
 * are reordered.
 */
namespace OfficeSuite.Mail.Core.Pop3;

public enum Pop3DeleteStrategyType
{
    Never = 0,
    AfterDays = 1,
    Always = 2
}
