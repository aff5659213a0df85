using System.Threading.Tasks;

namespace OfficeSuite.Framework.Wpf.Wizard.Interfaces;

/// <summary>
/// Provides operations for managing a wizard. 
///
/// Exposes state about the current page and  navigation data
/// </summary>
public interface IWizardController<TPage, TWizardContext>
    where TPage: System.Enum
{
    /// <summary>
    /// Page enum value of the page currently shown.
    /// </summary>
    TPage CurrentWizardPageType { get; }
    /// <summary>
    /// Moving forward is async and may be refused, as the false result shows. Moving back is
    /// synchronous.
    /// </summary>
    Task<bool> TrySetNextPageAsync(TPage page);
    void SetPreviousPage(TPage page);
    
    TWizardContext Context { get; }
    
    /// <summary>
    /// FinishAsync, CompleteWizardAsync and RestartWizardAsync are separate steps; no order between
    /// them is set by this contract.
    /// </summary>
    Task FinishAsync();
    
    Task CompleteWizardAsync();
    
    Task RestartWizardAsync();
}
