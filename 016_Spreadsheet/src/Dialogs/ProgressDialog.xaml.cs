/*
 * Progress dialog that cancels unfinished work when it closes. Its before-closing step runs at
 * most once, recorded by the closeCalled flag and exposed through IsClosing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Dialogs;               

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for ProgressDialog.xaml
    /// </summary>
    public partial class ProgressDialog 
    {
        public ProgressDialog()
        {
            InitializeComponent();
            closeCalled = false;
        }


        private void DialogWindowBase_Closing(object sender, CancelEventArgs e)
        {
            // Progress below 100 counts as unfinished, so closing runs the cancel button's command
            // if one is set.
            if(ProgressControl.Progress < 100)
            CancelButton.Command?.Execute(null);
        }

        bool closeCalled;

        public bool IsClosing
        {
            get { return closeCalled; }
        }

        protected override void OnBeforeClosing()
        {
            if(!closeCalled)
            {
                closeCalled = true;
                base.OnBeforeClosing();
            }
        }
    }
}
