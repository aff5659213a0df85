using System;
using System.IO;
using System.Linq;
using MiraLor.Controls.FileMenuWindow.Open.ViewModels.OptionsViewModels;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    /// <summary>The folders that documents were last saved in.</summary>
    public class RecentFoldersOptionViewModel(string text, string imageSource) : OptionViewModel(text, imageSource)
    {
        public override string AutomationId => "RecentFoldersOptionItem";

        public override void Accept(OptionVisitorViewModel visitor) => visitor.Visit(this);
    }

    /// <summary>The suite's own drive (browsed in the panel, not through a system dialog).</summary>
    public class OfficeSuiteDriveOptionViewModel(string text, string imageSource) : OptionViewModel(text, imageSource)
    {
        public override string AutomationId => "TelreZoOptionItem";

        public override void Accept(OptionVisitorViewModel visitor) => visitor.Visit(this);
    }

    public class OneDriveOptionViewModel(string text, string imageSource) : DriveOptionViewModel(text, imageSource), IOpenDialogBox
    {
        public override string AutomationId => "OneDriveOptionItem";

        public override void Accept(OptionVisitorViewModel visitor) => visitor.Visit(this);

        protected override string GetDirectory() => CloudDrivesManager.GetOneDriveDirectory();
    }

    public class YandexDiskOptionViewModel(string text, string imageSource) : DriveOptionViewModel(text, imageSource), IOpenDialogBox
    {
        public override string AutomationId => "YandexDiskOptionItem";

        public override void Accept(OptionVisitorViewModel visitor) => visitor.Visit(this);

        protected override string GetDirectory() => CloudDrivesManager.GetYandexDiskDirectory();
    }

    /// <summary>
    /// A network drive of the MyWorkDrive client: it is saved to through its drive letter. The
    /// visitor is the list that owns the entry.
    /// </summary>
    public class MyWorkDriveOptionViewModel : OptionViewModel, IOpenDialogBox
    {
        private readonly OptionVisitorViewModel visitor;

        public MyWorkDriveOptionViewModel(OptionVisitorViewModel visitor, string text, string imageSource)
            : base(text, imageSource)
        {
            this.visitor = visitor;
            DriveLetter = CloudDrivesManager.GetMyWorkDriveLetter();
        }

        public override string AutomationId => "MyWorkDriveOptionItem";

        /// <summary>The root of the drive, such as "H:\"; null when no such drive is mapped.</summary>
        public string DriveLetter { get; }

        public bool IsInstalled => DriveLetter != null;

        public override void Accept(OptionVisitorViewModel visitor) => visitor.Visit(this);
    }
}
