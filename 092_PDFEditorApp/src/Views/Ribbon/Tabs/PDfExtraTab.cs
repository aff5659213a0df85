namespace PDFEditorApp.Views.Ribbon.Tabs
{
    /// <summary>
    /// The editor's ribbon tabs that a command can bring forward (TabSelectedEvent), each tab item
    /// carrying its own as its Id.
    /// </summary>
    public enum PDfExtraTab
    {
        Home,
        Edit,
        Annotate,
        OrganizePages,
        Form,
        FillAndSign,
        Protect
    }
}
