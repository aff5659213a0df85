/*
 * Exposes two general settings, a hardware-acceleration mode and a download-notification flag,
 * through IGeneralOfficeSettings. Reads, writes and PropertyChanged subscriptions are forwarded by
 * name to InterfaceProxyBase. Unlike the other property lists in these settings classes, its
 * GetPropertyInfo entries carry DefaultValueAttribute instances.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using MiraLor.Settings.Contracts;
using System.Collections.Generic;
using System.ComponentModel;
using PropertyInfo = QuareFen.Configuration.Core.Box.PropertyInfo;

namespace MiraLor.Settings
{
    internal class IGeneralOfficeSettingsImpl : InterfaceProxyBase, IGeneralOfficeSettings
    {
        #region Constructors

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MaintainabilityRules", "CA1502:AvoidExcessiveComplexity", Justification = "No need to check for maintainability in generated files.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Cyclomatic complexity for generated code")]
        public IGeneralOfficeSettingsImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        { }

        #endregion


        #region INotifyPropertyChanged Interface

        /// <summary>
        /// INotifyPropertyChanged is passed as the declaring type because the event is declared by
        /// that interface.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.InvokeEventAdd("PropertyChanged", value, typeof(INotifyPropertyChanged)); }
            remove { this.InvokeEventRemove("PropertyChanged", value, typeof(INotifyPropertyChanged)); }
        }
        #endregion

        public HardwareAccelerationSetting IsHardwareAccelerationEnabled
        {
            // The value is typed as the HardwareAccelerationSetting enum rather than bool, and
            // unboxing it throws if the getter returns null.
            get { return (HardwareAccelerationSetting)this.InvokePropertyGetter("IsHardwareAccelerationEnabled", typeof(IGeneralOfficeSettings)); }
            set { this.InvokePropertySetter("IsHardwareAccelerationEnabled", value, typeof(IGeneralOfficeSettings)); }
        }
        public bool ReceiveNotificationForDownloadedFiles
        {
            // Unboxing to bool throws on a null result.
            get { return (bool)this.InvokePropertyGetter("ReceiveNotificationForDownloadedFiles", typeof(IGeneralOfficeSettings)); }
            set { this.InvokePropertySetter("ReceiveNotificationForDownloadedFiles", value, typeof(IGeneralOfficeSettings)); }
        }

        #region IPropertyInfoProvider implementation

        static List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            // The list is built once on the first call and cached, so the same instance is
            // returned afterwards.
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                // The fourth constructor argument attaches a default of
                // HardwareAccelerationSetting.Auto here and true on the next entry. The third
                // argument stays null, as in the other settings lists.
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("IsHardwareAccelerationEnabled", typeof(HardwareAccelerationSetting), null, new System.ComponentModel.DefaultValueAttribute(HardwareAccelerationSetting.Auto)));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("ReceiveNotificationForDownloadedFiles", typeof(bool), null, new System.ComponentModel.DefaultValueAttribute(true)));
            }
            return propertyInfos;
        }
        #endregion
    }
}
