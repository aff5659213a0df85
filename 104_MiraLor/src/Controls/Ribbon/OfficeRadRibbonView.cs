using System;
using System.Windows.Controls;
using MiraLor.ResourceManagement;
using Telerik.Windows.Controls;

namespace MiraLor.Controls.Ribbon
{
    /// <summary>
    /// The document programs' ribbon, on the Telerik ribbon view: the programs' ribbons derive from it and
    /// declare their tabs in their own XAML. Its first tab, File, opens the window's file menu
    /// (OfficeCommandsBase.FileMenu) and gives the selection back to the tab that was shown.
    /// </summary>
    public class OfficeRadRibbonView : RadRibbonView
    {
        private readonly TabItem fileTab = new TabItem { Header = "File" };

        public OfficeRadRibbonView()
        {
            Items.Add(fileTab);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (ReferenceEquals(SelectedItem, fileTab))
            {
                // Chosen by the user the File tab leaves another tab behind; the ribbon's first
                // selection of it, when it is loaded, opens nothing.
                bool chosen = e.RemovedItems.Count > 0;
                object shown = chosen ? e.RemovedItems[0] : Items.Count > 1 ? Items[1] : null;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    SelectedItem = shown;
                    if (chosen)
                    {
                        OfficeCommandsBase.FileMenu.Execute(null, this);
                    }
                }));
            }
        }
    }
}
