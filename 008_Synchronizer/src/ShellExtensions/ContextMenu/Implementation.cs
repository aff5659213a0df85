/*
 * Builds the Explorer context menu for selected files and folders by asking a local service over a
 * named pipe. Each shell callback creates a fresh ContextMenuServiceClient from the fixed pipe
 * configuration, makes one call with the selected paths, then closes it, or aborts it on failure.
 * CanShowMenu decides whether a menu appears, and CreateMenu turns the returned items into
 * ToolStrip entries framed by separators. Each entry's click handler sends its item id back with
 * the current selection. Service failures hide the menu silently, except ErrorInfo faults on
 * click, which are shown in a message box.
 */
using SharpShell.Attributes;
using SharpShell.SharpContextMenu;
using Synchronizer.WCF.Services;
using Synchronizer.WCF.Services.DataContracts;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Windows.Forms;
using MenuItem = Synchronizer.WCF.Services.DataContracts.MenuItem;

namespace Synchronizer.ShellExtensions.ContextMenu
{
    /// <summary>
    /// Typed WCF client whose endpoint is built in code from the configuration's FullAddress over a
    /// named pipe binding; each method forwards its arguments to the channel unchanged.
    /// </summary>
    public class ContextMenuServiceClient :
        ClientBase<IContextMenuService>
    {
        // With service configuration
        // Wrap the basic service client constructor
        public ContextMenuServiceClient(WCF.Contracts.IServiceConguration config)
            : base(
                new ServiceEndpoint(
                    ContractDescription.GetContract(typeof(IContextMenuService)),
                    new NetNamedPipeBinding(),
                    new EndpointAddress(config.FullAddress)
                )
            )
        { }

        public bool CanShowContextMenu(string[] selectedPaths)
        {
            return Channel.CanShowContextMenu(selectedPaths);
        }

        public IEnumerable<MenuItem> GetMenuItems(string[] selectedPaths)
        {
            return Channel.GetMenuItems(selectedPaths);
        }

        public void ClickMenuItem(string[] selectedPaths, int menuItemId)
        {
            Channel.ClickMenuItem(selectedPaths, menuItemId);
        }
    }

    [ComVisible(true)]
    [COMServerAssociation(AssociationType.AllFilesAndFolders)]
    public class ShellContextMenuExtension
        : SharpContextMenu
    {
        protected override bool CanShowMenu()
        {
            var serviceClient = CreateServiceClient();

            try
            {
                var result = serviceClient.CanShowContextMenu(SelectedItemPaths.ToArray());
                serviceClient.Close();
                return result;
            }
            catch (Exception ex)
            {
                // Abort is used instead of Close because Close on a faulted channel can itself
                // throw; any failure gives false, so no menu is shown.
                serviceClient.Abort();
            }

            return false;
        }

        protected override ContextMenuStrip CreateMenu()
        {
            var serviceClient = CreateServiceClient();

            try
            {
                var items = serviceClient.GetMenuItems(SelectedItemPaths.ToArray());
                serviceClient.Close();

                var menu = new ContextMenuStrip();

                var separator = new ToolStripSeparator();
                menu.Items.Add(separator);

                foreach (var item in items)
                {
                    Image image = null;
                    if (item.Icon != null)
                    {
                        // The stream-backed Bitmap is copied because a Bitmap made from a stream
                        // needs that stream kept open; the copy outlives both disposals.
                        using (var memoryStream = new MemoryStream(item.Icon))
                        using (var streamImage = new Bitmap(memoryStream))
                        {
                            image = new Bitmap(streamImage);
                        }
                    }

                    var menuItem = new ToolStripMenuItem
                    {
                        Text = item.Text,
                        Image = image,
                        ImageScaling = ToolStripItemImageScaling.None
                    };

                    // The id is copied into a local so the click handler captures only the id, not
                    // the item.
                    int currentId = item.Id;
                    menuItem.Click += (sender, args) => MenuItemClicked(sender, args, currentId);

                    menu.Items.Add(menuItem);
                }

                separator = new ToolStripSeparator();
                menu.Items.Add(separator);

                return menu;
            }
            catch (Exception ex)
            {
                serviceClient.Abort();
            }

            return null;
        }

        private void MenuItemClicked(object sender, EventArgs args, int itemId)
        {
            var serviceClient = CreateServiceClient();

            try
            {
                serviceClient.ClickMenuItem(SelectedItemPaths.ToArray(), itemId);
                serviceClient.Close();
            }
            catch (FaultException<ErrorInfo> ex)
            {
                // ErrorInfo faults carry a title and message from the service and are shown to the
                // user; Close is tried first, with Abort as the fallback if it throws.
                MessageBox.Show(ex.Detail.Message, ex.Detail.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);

                try
                {
                    serviceClient.Close();
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                }
            }
            catch (Exception ex)
            {
                serviceClient.Abort();
            }
        }
        /// <summary>
        /// Each call builds a new client, so no channel is shared between callbacks.
        /// </summary>
        private static ContextMenuServiceClient CreateServiceClient()
        {
            return new ContextMenuServiceClient(new WpfShellContextMenuServiceConfiguration());
        }
    }
}
