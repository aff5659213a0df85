/*
 * Holds the mail window's pane sizes, layout arrangement, layout options and viewer zoom levels in
 * memory, and reads and writes them through an application settings service. Load pulls each
 * stored value through its property setter, so bound views get a change notification for each
 * value that moves by more than the tolerance. Save writes every value back under its setting key.
 * Changing MainLayoutType saves at once because its setter calls Save; the other properties are
 * written only when Save is called.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Organizer.Wpf.Core
{
    using System;

    public class LayoutSettings : OfficeSuite.Organizer.Core.ApplicationSettings, ILayoutSettings, OfficeSuite.Organizer.Common.Interfaces.ILoadable, OfficeSuite.Organizer.Common.Interfaces.ISaveable, INotifyPropertyChanged
    {
        /// <summary>
        /// Smallest change a double setter treats as real. With a stored 200.0, assigning 200.0005
        /// differs by 0.0005, so it is ignored and no event is raised. Assigning 200.002 differs by
        /// 0.002, so it is stored and announced.
        /// </summary>
        private const double Tolerance = 0.001;
        /// <summary>
        /// The same service handed to the base class; every read in Load and every write in Save
        /// goes through it.
        /// </summary>
        private readonly IApplicationSettingsService mailClientSettingsService;
        private double accountItems;
        private double verticalLayoutMailListView;
        private double verticalLayoutMailViewer;
        private double horizontalLayoutMailListView;
        private double horizontalLayoutMailViewer;
        private MainLayoutType mainLayoutType;
        private MailLayoutType mailLayoutType;
        private MailLayoutOptions mailLayoutOptions;
        private double mainWindowMailViewerZoomLevel;
        private double composeWindowMailViewerZoomLevel;

        /// <summary>
        /// Only stores the service and reads nothing, so until Load runs the doubles are 0 and the
        /// enums hold their zero value.
        /// </summary>
        public LayoutSettings(IApplicationSettingsService mailClientSettingsService)
            : base(mailClientSettingsService)
        {
            this.mailClientSettingsService = mailClientSettingsService;

        }

        public double AccountItems
        {
            get
            {
                return accountItems;
            }

            set
            {
                // Comparing within Tolerance instead of with == keeps tiny floating-point drift in
                // layout measurements from raising events. The same check guards every double
                // property below.
                if (Math.Abs(value - accountItems) > Tolerance)
                {
                    accountItems = value;
                    RaisePropertyChanged();
                }
            }
        }

        public double VerticalLayoutMailListView
        {
            get
            {
                return verticalLayoutMailListView;
            }

            set
            {
                if (Math.Abs(value - verticalLayoutMailListView) > Tolerance)
                {
                    verticalLayoutMailListView = value;
                    RaisePropertyChanged();
                }
            }
        }

        public double VerticalLayoutMailViewer
        {
            get
            {
                return verticalLayoutMailViewer;
            }

            set
            {
                if (Math.Abs(value - verticalLayoutMailViewer) > Tolerance)
                {
                    verticalLayoutMailViewer = value;
                    RaisePropertyChanged();
                }
            }
        }

        public double HorizontalLayoutMailListView
        {
            get
            {
                return horizontalLayoutMailListView;
            }

            set
            {
                if (Math.Abs(value - horizontalLayoutMailListView) > Tolerance)
                {
                    horizontalLayoutMailListView = value;
                    RaisePropertyChanged();
                }
            }
        }

        public double HorizontalLayoutMailViewer
        {
            get
            {
                return horizontalLayoutMailViewer;
            }

            set
            {
                if (Math.Abs(value - horizontalLayoutMailViewer) > Tolerance)
                {
                    horizontalLayoutMailViewer = value;
                    RaisePropertyChanged();
                }
            }
        }

        public MainLayoutType MainLayoutType
        {
            get
            {
                return mainLayoutType;
            }
            set
            {
                // Enum values compare exactly. Unlike the other setters, this one also calls Save,
                // so a new arrangement is persisted together with every other current value, not
                // just this one.
                if (value != mainLayoutType)
                {
                    mainLayoutType = value;
                    RaisePropertyChanged();
                    Save();
                }
            }
        }

        public MailLayoutType MailLayoutType
        {
            get => mailLayoutType;
            set
            {
                if (value != mailLayoutType)
                {
                    mailLayoutType = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Like the other properties except MainLayoutType, a change here stays in memory until
        /// Save is called.
        /// </summary>
        public MailLayoutOptions MailLayoutOptions
        {
            get => mailLayoutOptions;
            set
            {
                if (value != mailLayoutOptions)
                {
                    mailLayoutOptions = value;
                    RaisePropertyChanged();
                }
            }
        }

        public double MainWindowMailViewerZoomLevel
        {
            get => mainWindowMailViewerZoomLevel;
            set
            {
                if (Math.Abs(value - mainWindowMailViewerZoomLevel) > Tolerance)
                {
                    mainWindowMailViewerZoomLevel = value;
                    RaisePropertyChanged();
                }
            }
        }

        public double ComposeWindowMailViewerZoomLevel
        {
            get => composeWindowMailViewerZoomLevel;
            set
            {
                if (Math.Abs(value - composeWindowMailViewerZoomLevel) > Tolerance)
                {
                    composeWindowMailViewerZoomLevel = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Each value goes through its setter rather than its field, so listeners are notified. A
        /// stored value within Tolerance of the current one raises no event; for example, a stored
        /// 0 on the first load matches the initial 0.
        /// </summary>
        public override void Load()
        {
            // The AccountItems property is read from and written to the LayoutFirstPart key, not a
            // key of its own name.
            AccountItems = mailClientSettingsService.GetValue<double>(ApplicationSettingsDefinitions.LayoutFirstPart);
            VerticalLayoutMailListView = mailClientSettingsService.GetValue<double>(ApplicationSettingsDefinitions.VerticalLayoutMailListView);
            VerticalLayoutMailViewer = mailClientSettingsService.GetValue<double>(ApplicationSettingsDefinitions.VerticalLayoutMailViewer);
            HorizontalLayoutMailListView = mailClientSettingsService.GetValue<double>(ApplicationSettingsDefinitions.HorizontalLayoutMailListView);
            HorizontalLayoutMailViewer = mailClientSettingsService.GetValue<double>(ApplicationSettingsDefinitions.HorizontalLayoutMailViewer);
            MailLayoutType = mailClientSettingsService.GetValue<MailLayoutType>(ApplicationSettingsDefinitions.MailLayoutType);
            MailLayoutOptions = mailClientSettingsService.GetValue<MailLayoutOptions>(ApplicationSettingsDefinitions.MailLayoutOptions);
            MainWindowMailViewerZoomLevel = mailClientSettingsService.GetValue<double>(ApplicationSettingsDefinitions.MainWindowMailViewerZoomLevel);
            ComposeWindowMailViewerZoomLevel = mailClientSettingsService.GetValue<double>(ApplicationSettingsDefinitions.ComposeWindowMailViewerZoomLevel);
            // Keep this assignment last. When the stored arrangement differs from the current one,
            // its setter calls Save, which writes every value back; any value not yet loaded
            // would be written over with its current value.
            MainLayoutType = mailClientSettingsService.GetValue<MainLayoutType>(ApplicationSettingsDefinitions.MainLayoutType);
        }

        /// <summary>
        /// Writes all ten values whether or not they changed. It is called directly and also from
        /// the MainLayoutType setter, including during Load.
        /// </summary>
        public override void Save()
        {
            mailClientSettingsService.SetValue(ApplicationSettingsDefinitions.LayoutFirstPart, AccountItems);
            mailClientSettingsService.SetValue(ApplicationSettingsDefinitions.VerticalLayoutMailListView, VerticalLayoutMailListView);
            mailClientSettingsService.SetValue(ApplicationSettingsDefinitions.VerticalLayoutMailViewer, VerticalLayoutMailViewer);
            mailClientSettingsService.SetValue(ApplicationSettingsDefinitions.HorizontalLayoutMailListView, HorizontalLayoutMailListView);
            mailClientSettingsService.SetValue(ApplicationSettingsDefinitions.HorizontalLayoutMailViewer, HorizontalLayoutMailViewer);
            mailClientSettingsService.SetValue(ApplicationSettingsDefinitions.MainLayoutType, MainLayoutType);
            mailClientSettingsService.SetValue(ApplicationSettingsDefinitions.MailLayoutType, MailLayoutType);
            mailClientSettingsService.SetValue(ApplicationSettingsDefinitions.MailLayoutOptions, MailLayoutOptions);
            mailClientSettingsService.SetValue(ApplicationSettingsDefinitions.MainWindowMailViewerZoomLevel, MainWindowMailViewerZoomLevel);
            mailClientSettingsService.SetValue(ApplicationSettingsDefinitions.ComposeWindowMailViewerZoomLevel, ComposeWindowMailViewerZoomLevel);
        }

        /// <summary>
        /// Raised by every setter when its value changes, so Load raises it once for each property
        /// whose stored value differs from the current one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
