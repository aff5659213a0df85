namespace MiraLor
{
  /// <summary>
  /// Creates the file-menu print and PDF views. The print views must be supplied. Restriction, the
  /// PDF export parts and the settings columns default to null, and protection defaults to
  /// FileMenuInfoDocumentProtection.
  /// </summary>
  public abstract class MSFactoryCreater
  {
    public static MSFactoryCreater FactoryCreater
    {
      // Returns the factory the application holds, which OfficeDocumentApplication assigns during
      // OnStartup.
      get { return EldaNix.CurrentMSApp.Factory; }
    }

    public virtual System.Windows.Controls.UserControl? CreateFileMenuInfoDocumentProtection()
    {
      return new FileMenuInfoDocumentProtection();
    }

    public virtual System.Windows.Controls.UserControl? CreateFileMenuInfoDocumentRestriction()
    {
      return null;
    }

    public virtual System.Windows.UIElement? CreateFileMenuExportToPDFSettings()
    {
      return null;
    }

    public virtual FileMenuPrintViewModel CreateFileMenuExportToPDFSettingsViewModel(MiraLor.AppMode.IApplicationModeViewModel applicationMode)
    {
      return null;
    }

    public virtual System.Windows.Controls.UserControl CreateFileMenuExportToPDFPreview()
    {
      return null;
    }

    public virtual System.Windows.Controls.UserControl? CreateFileMenuSettingsColumn1View()
    {
      return null;
    }

    public virtual System.Windows.Controls.UserControl? CreateFileMenuSettingsColumn2View()
    {
      return null;
    }

    public abstract System.Windows.UIElement CreateFileMenuPrintSettingsView();

    public abstract FileMenuPrintViewModel CreateFileMenuPrintViewModel(MiraLor.AppMode.IApplicationModeViewModel applicationMode);

    public abstract System.Windows.Controls.UserControl CreateFileMenuPrintPreview();

    protected MSFactoryCreater()
    {
    }
  }
}
