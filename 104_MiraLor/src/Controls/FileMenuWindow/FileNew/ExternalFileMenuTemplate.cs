/*
 * New-file menu entry that opens through a supplied callback instead of a template file. It
 * reports IsExternalTemplate as true and carries its own description and automation ID.
 */
using System.Windows.Media;

namespace MiraLor.Controls.FileMenuWindow.FileNew;

public sealed class ExternalFileMenuTemplate : FileMenuNewFileItemTemplates
{
    private readonly Func<CancellationToken, Task> openAsync;

    public ExternalFileMenuTemplate(string title, string description, Func<CancellationToken, Task> openAsync, ImageSource image, string automationId)
        : base(title, string.Empty, image, string.Empty)
    {
        Description = description;
        this.openAsync = openAsync ?? throw new ArgumentNullException(nameof(openAsync));
        AutomationId = automationId;
    }

    public string Description { get; }

    public override string AutomationId { get; }

    public override bool IsExternalTemplate => true;

    public Task OpenAsync(CancellationToken cancellationToken) => openAsync(cancellationToken);
}
