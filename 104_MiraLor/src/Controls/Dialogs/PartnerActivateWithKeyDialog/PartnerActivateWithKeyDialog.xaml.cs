/*
 * Code-behind for the partner key-activation window; the constructor does nothing but load the
 * content declared in the XAML markup.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using MiraLor.AppMode;
using MiraLor.ApplicationLifetime;
using MiraLor.Controls.Dialogs.GoPremium;
using MiraLor.Dialogs.ViewModels;
using MiraLor.DialogServices;
using MiraLor.Help;
using MiraLor.PubSubEvents;
using OfficeSuite.BrivoVia.Exceptions;
using Prism.Commands;
using Prism.Events;

namespace MiraLor.Controls.Dialogs.PartnerActivateWithKeyDialog
{
    /// <summary>
    /// Interaction logic for PartnerActivateWithKeyDialog.xaml
    /// </summary>
    public partial class PartnerActivateWithKeyDialog : TileWindow, IDialogWindow
    {
        public PartnerActivateWithKeyDialog()
        {
            // In WPF this must run in the constructor before any element named in the XAML is
            // used, because it builds the declared visual tree.
            InitializeComponent();
        }
    }
}
