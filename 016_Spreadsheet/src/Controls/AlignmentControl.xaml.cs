/*
 * Code-behind for a WPF user control whose only logic is loading its XAML-defined layout through
 * InitializeComponent.
 */
using DocumentLibrary;
using OfficeSuite.Localization.Resources;
using System.Windows.Controls;
using Fluent;
using OfficeSuite.Localization;

namespace Spreadsheet.Controls
{
    public partial class AlignmentControl : UserControl
    {

        public AlignmentControl()
        {
            InitializeComponent();
        }


    }
}
