/*
 * A ListBox subclass whose constructor just loads its markup; unlike the sibling panels, it keeps
 * the default automation peer.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for BulletsDialogPreview.xaml
    /// </summary>
    public partial class BulletsDialogPreview : ListBox
    {
        public BulletsDialogPreview()
        {
            InitializeComponent();
        }
    }
}
