using System.Threading.Tasks;

namespace OfficeSuite.Framework.Wpf.Wizard.Interfaces;

/// <summary>
/// Only knows what the next and previous pages are
/// but it doesnt know the state of those pages.
///
/// The reason is its possible to go next or previous page
/// without affecting the shape of the content.
///
/// This alows navigation through the wizard without triggering unnecessary,
/// reloading of content that hasnt changed.
/// </summary>
public interface IWizardPageRouter<TPage>
    where TPage : System.Enum
{
    /// <summary>
    /// Next may wait on async work and can fail, as the false result shows. Previous is
    /// synchronous.
    /// </summary>
    Task<bool> Next();
    bool Previous();
    Task FinishAsync();
    Task RestartWizard();
}
