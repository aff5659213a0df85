/*
 * Offers Box Drive as an open-dialog option whose folder comes from CloudDrivesManager.
 * DriveOptionViewModel caches that path and reports IsInstalled from whether the folder exists.
 */
using MiraLor.Controls.FileMenuWindow.Open.ViewModels.OptionsViewModels;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    public class BoxDriveOptionViewModel : DriveOptionViewModel, IOpenDialogBox
    {
        public BoxDriveOptionViewModel(string text, string image)
            : base(text, image)
        {
        }

        public override string AutomationId
        {
            get { return "BoxDriveOptionItem"; }
        }

        /// <summary>
        /// Passing this selects the visitor's Box-specific Visit overload at compile time.
        /// </summary>
        public override void Accept(OptionVisitorViewModel visitor)
        {
            visitor.Visit(this);
        }

        protected override string GetDirectory()
        {
            return CloudDrivesManager.GetBoxDriveDirectory();
        }
    }
}
