/*
 * Exposes a RuleCollection and a method that sets up its rules.
 */
namespace OfficeSuite.Framework.Wpf.Validation;

public interface IValidator
{
    RuleCollection Rules { get; } 
    void InitializeRules();
}
