using System;
using System.Windows.Controls;

namespace OfficeSuite.Mail.Wpf.Views
{
    /// <summary>
    /// The composer's menu bar; it tells its window which of its context menus opened.
    /// </summary>
    public partial class MailComposerMenuBarView : UserControl
    {
        public MailComposerMenuBarView()
        {
            InitializeComponent();
        }

        public event EventHandler<MailRibbonContextMenuType> ContextMenuItemOpened;

        protected void OnContextMenuItemOpened(MailRibbonContextMenuType menu) => ContextMenuItemOpened?.Invoke(this, menu);
    }
}
