using QuareFen.Framework.Wpf;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Security.Cryptography.X509Certificates;
using MiraLor;

namespace PDFCommon.Dialogs
{
    /// <summary>
    /// This class implements the "Configure signature" dialog box.
    /// </summary>
    public partial class ConfigureSignatureDialog : DialogWindow, IDialogWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureSignatureDialog" /> class.
        /// </summary>
        public ConfigureSignatureDialog()
        {
            // The certificate combo box, signature text box and lock checkbox exist only after
            // this call.
            InitializeComponent();
        }
    }
}
