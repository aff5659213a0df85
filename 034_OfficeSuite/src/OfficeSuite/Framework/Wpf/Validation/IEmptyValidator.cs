namespace OfficeSuite.Framework.Wpf.Validation
{
    /// <summary>
    /// A validator without rules.
    /// </summary>
    public interface IEmptyValidator : IValidator
    {
    }
}
