/*
 * Provides registration callbacks that subscribe a RecentFilesMessageRecipient on a
 * CommunityToolkit IMessenger in one call. It covers three message types: DriveRecentPayload,
 * LocalRecentPayload and SharedLinkRecentPayload. Each factory returns a static lambda that casts
 * the untyped recipient and registers it once per message type. Registration goes either on the
 * default channel or on a channel chosen by a token.
 */
#pragma warning disable
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Internals;
using global::System;
using global::System.Collections.Generic;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Linq;
using global::System.Runtime.CompilerServices;
using global::System.Text;
using global::System.Threading.Tasks;
using global::System.Xml;
using global::System.Xml.XPath;

namespace CommunityToolkit.Mvvm.Messaging.__Internals
{
    /// <summary>
    /// The public-methods trimming annotation keeps these factory methods available to reflection.
    /// The Obsolete and EditorBrowsable attributes steer user code away from calling them.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("CommunityToolkit.Mvvm.SourceGenerators.IMessengerRegisterAllGenerator", "8.4.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMembersAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicMethods)]
    [global::System.ObsoleteAttribute("This type is not intended to be used directly by user code")]
    internal static class __IMessengerExtensions
    {
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ObsoleteAttribute("This method is not intended to be called directly by user code")]
        public static global::System.Action<global::CommunityToolkit.Mvvm.Messaging.IMessenger, object> CreateAllMessagesRegistrator(MiraLor.RecentFiles.RecentFilesMessageRecipient _) => static (global::CommunityToolkit.Mvvm.Messaging.IMessenger messenger, object recipient) =>
        {
            MiraLor.RecentFiles.RecentFilesMessageRecipient __0000 = (MiraLor.RecentFiles.RecentFilesMessageRecipient)recipient;
            // The token-less Register overload needs the recipient to implement IRecipient for
            // each message type, so RecentFilesMessageRecipient must handle all three payloads.
            global::CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Register<MiraLor.PubSubEvents.DriveRecentPayload>(messenger, __0000);
            global::CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Register<MiraLor.PubSubEvents.LocalRecentPayload>(messenger, __0000);
            global::CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Register<MiraLor.PubSubEvents.SharedLinkRecentPayload>(messenger, __0000);
        };

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ObsoleteAttribute("This method is not intended to be called directly by user code")]
        public static global::System.Action<global::CommunityToolkit.Mvvm.Messaging.IMessenger, object, TToken> CreateAllMessagesRegistratorWithToken<TToken>(MiraLor.RecentFiles.RecentFilesMessageRecipient _)
            where TToken : global::System.IEquatable<TToken> => static (global::CommunityToolkit.Mvvm.Messaging.IMessenger messenger, object recipient, TToken token) =>
        {
            MiraLor.RecentFiles.RecentFilesMessageRecipient __0000 = (MiraLor.RecentFiles.RecentFilesMessageRecipient)recipient;
            global::CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Register<MiraLor.PubSubEvents.DriveRecentPayload, TToken>(messenger, __0000, token);
            global::CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Register<MiraLor.PubSubEvents.LocalRecentPayload, TToken>(messenger, __0000, token);
            global::CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Register<MiraLor.PubSubEvents.SharedLinkRecentPayload, TToken>(messenger, __0000, token);
        };
    }
}
