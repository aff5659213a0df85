using System.ComponentModel;
using System.Runtime.CompilerServices;
using GalreRex.Mail.Common.Annotations;
using GalreRex.Mail.Common.Interfaces;
using GalreRex.Mail.Core.Settings;
using GalreRex.Organizer.Common;
using GalreRex.Organizer.Common.Enums;
using GalreRex.Organizer.Core.ServiceInterfaces;

namespace GalreRex.Mail.Wpf.Core
{
    using System;

    /// <summary>
    /// Holds the pane sizes for both arrangements and the chosen arrangement. Size changes stay in
    /// memory until Save is called; an arrangement change is saved at once.
    /// </summary>
    public class LayoutSettings : GalreRex.Mail.Core.ApplicationSettings, ILayoutSettings, GalreRex.Mail.Common.Interfaces.ILoadable, GalreRex.Mail.Common.Interfaces.ISaveable, INotifyPropertyChanged
    {
        /// <summary>
        /// Sizes that differ by 0.001 or less count as equal: setting 200.0005 over 200 keeps 200
        /// and raises no change notification.
        /// </summary>
        private const double Tolerance = 0.001;
        private readonly IApplicationSettingsService mailClientSettingsService;
        private double accountItems;
        private double verticalLayoutMailListView;
        private double verticalLayoutMailViewer;
        private double horizontalLayoutMailListView;
        private double horizontalLayoutMailViewer;
        private MainLayoutType mainLayoutType;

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
                // A value within the tolerance of the current one is dropped, not stored, so the
                // field keeps its earlier value.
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
                if (value != mainLayoutType)
                {
                    mainLayoutType = value;
                    RaisePropertyChanged();
                    // Save writes every size along with the arrangement, so changing the
                    // arrangement also stores any unsaved pane sizes.
                    Save();
                }
            }
        }

        public override void Load()
        {
            // The account pane size is stored under the LayoutFirstPart key, not a key named after
            // the property.
            AccountItems = mailClientSettingsService.GetValue<double>(ApplicationSettingsDefinitions.LayoutFirstPart);
            VerticalLayoutMailListView = mailClientSettingsService.GetValue<double>(ApplicationSettingsDefinitions.VerticalLayoutMailListView);
            VerticalLayoutMailViewer = mailClientSettingsService.GetValue<double>(ApplicationSettingsDefinitions.VerticalLayoutMailViewer);
            HorizontalLayoutMailListView = mailClientSettingsService.GetValue<double>(ApplicationSettingsDefinitions.HorizontalLayoutMailListView);
            HorizontalLayoutMailViewer = mailClientSettingsService.GetValue<double>(ApplicationSettingsDefinitions.HorizontalLayoutMailViewer);
            // Keep this assignment last. When the stored arrangement differs from the current one,
            // its setter calls Save, which writes all six values back; any size not yet loaded
            // would be written over with its current value.
            MainLayoutType = mailClientSettingsService.GetValue<MainLayoutType>(ApplicationSettingsDefinitions.MainLayoutType);
        }

        public override void Save()
        {
            mailClientSettingsService.SetValue(ApplicationSettingsDefinitions.LayoutFirstPart, AccountItems);
            mailClientSettingsService.SetValue(ApplicationSettingsDefinitions.VerticalLayoutMailListView, VerticalLayoutMailListView);
            mailClientSettingsService.SetValue(ApplicationSettingsDefinitions.VerticalLayoutMailViewer, VerticalLayoutMailViewer);
            mailClientSettingsService.SetValue(ApplicationSettingsDefinitions.HorizontalLayoutMailListView, HorizontalLayoutMailListView);
            mailClientSettingsService.SetValue(ApplicationSettingsDefinitions.HorizontalLayoutMailViewer, HorizontalLayoutMailViewer);
            mailClientSettingsService.SetValue(ApplicationSettingsDefinitions.MainLayoutType, MainLayoutType);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers nothing is raised. The property name comes from the calling
            // member.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
