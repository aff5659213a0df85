using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using QuareFen.Wpf.Dialogs;
using QuareFen.Framework.Wpf;

namespace PDFCommon.Dialogs
{
    /// <summary>
    /// Defines the layer properties dialog logic
    /// </summary>
    public partial class OCGPropertiesDialog : DialogWindow
    {
        /// <summary>
        /// Create a dialog window
        /// </summary>
        public OCGPropertiesDialog()
        {
            // Creates the LayerName text box and LayerOptions panel; both are null before this
            // call.
            InitializeComponent();
        }
    }
}
