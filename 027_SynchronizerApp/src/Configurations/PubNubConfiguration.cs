/*
 * Supplies PubNub subscription settings: the subscribe key from app configuration, the device id
 * as the client uuid, and the push channel derived from the app id. Uuid creates a new
 * DeviceIdProvider on every read.
 */
using MiraLor;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.AppInfo;
using Synchronizer.Drive.Notification;

namespace SynchronizerApp.Configurations
{
    public class PubNubConfiguration : IPubNubConfiguration
    {
        private readonly IAppInfo appInfo;

        public PubNubConfiguration(IAppInfo appInfo)
        {
            this.appInfo = appInfo;
        }

        public string SubscribeKey => AppConfiguration.PubNubSubscriberKey;

        public string Uuid => new QuareFen.Windows.DeviceIdentification.DeviceIdProvider().GetDeviceId();

        public string GetChanel()
        {
            return PushChannel.GetPushChannelForAppId(appInfo.AppId);
        }
    }
}
