using QuareFen.Reports;
using System.Windows;
using System.Windows.Controls;
using Fluent;
using QuareFen;
using QuareFen.Constants;
using QuareFen.Presentation;
using MiraLor.User;
using PRC = MSPres.Properties.Resources;
using QuareFen.Win;
using QuareFen.Widgets.LoyaltyProgram;
using MiraLor.Resources.MvvmLocalization;
using MiraLor.UserCenter;
using QuareFen.Monetization;
using QuareFen.Wpf.Controls.Imaging;

namespace MiraLor
{
    public partial class FileMenuHome : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileMenuHome"/> class.
        /// </summary>
        public FileMenuHome()
        {
            // Builds the four rows of the layout: the templates toggle, languages, templates list
            // and the promotion banner.
            InitializeComponent();
        }
    }
}
