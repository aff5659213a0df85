/*
 * Top node of the account tree, which handles drops onto the root level by reordering accounts.
 * For Premium users, the first dragged account moves to the drop index through the application.
 * Other users see the locked-feature dialog instead. Any exception, including one from a drop
 * whose data is not an AccountItemNode array, is logged rather than thrown.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Controls.Wpf.SharpTreeView;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Framework;
using System;
using System.Linq;
using System.Windows;
using MiraLor.LockedFeatures;
using MiraLor.Utils.Analytics;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    public class RootTreeNode : SharpTreeNode
    {
        private readonly OfficeSuite.Framework.ILogger logger;
        private readonly IUserManager userManager;
        private readonly ILockedFeatureDialogService lockedFeaturesDialogService;

        public RootTreeNode(OfficeSuite.Framework.ILogger logger, IUserManager userManager, ILockedFeatureDialogService lockedFeaturesDialogService)
        {
            this.logger = logger;
            this.userManager = userManager;
            this.lockedFeaturesDialogService = lockedFeaturesDialogService;
        }

        public override void Drop(DragEventArgs e, int index)
        {
            try
            {
                if (userManager.User.SubscriptionType == SubscriptionType.Premium)
                {
                    // Only the first dragged node is moved, and the rest of the array is ignored.
                    var item = ((AccountItemNode[])e.Data.GetData(typeof(AccountItemNode[]))).First();
                    item.ViewModel.Application.MoveAccountAtPosition(item.ViewModel.Account.Account, index);
                }
                else
                {
                    lockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded("Rearange Inboxes", null, TriggeredBySource.DragAndDrop);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }
    }
}
