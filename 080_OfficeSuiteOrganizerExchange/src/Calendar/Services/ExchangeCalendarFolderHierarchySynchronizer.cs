using Microsoft.Exchange.WebServices.Data;
using QuareFen.Telemetry;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;
using OfficeSuite.Organizer.Exchange.Synchronization;
using OfficeSuite.Storage.Enums;
using System.Text;
using System.Security.Cryptography;
using Folder = OfficeSuite.Calendar.Storage.Entities.Folder;
using UserPrivileges = GalreRex.Dav.Domain.Enums.UserPrivileges;
using ResourceTypes = GalreRex.Dav.Domain.Enums.ResourceTypes;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services
{
    /// <summary>
    /// Mirrors the account's calendar folder tree into the local store. It adds calendars that
    /// other users shared through the "Other Calendars" links, and records each folder's owner and
    /// effective access rights.
    /// </summary>
    internal class ExchangeCalendarFolderHierarchySynchronizer : ExchangeFolderHierarchySynchronizer<Folder>
    {
        /// <summary>
        /// Only link entries whose PidTagWlinkType is 2 (WL_LINK_TYPE_EMAB, an address-book link to
        /// another user) are treated as shared calendars.
        /// </summary>
        private static readonly SearchFilter sharedFolderSearchFilter = new SearchFilter.IsEqualTo(ExchangeHelper.PidTagWlinkType, 2);
        private static readonly SearchFilter commonViewsSearchFilter = new SearchFilter.IsEqualTo(FolderSchema.DisplayName, "Common Views");
        /// <summary>
        /// Declared but not used by any query in this class; lookups go through the "Common Views"
        /// folder filter instead.
        /// </summary>
        private static readonly SearchFilter otherCalendarsSearchFilter = new SearchFilter.IsEqualTo(ExchangeHelper.PidTagWlinkGroupName, "Other Calendars");

        /// <summary>
        /// Caps each lookup at 1000 results. Folders or links beyond that page are not seen.
        /// </summary>
        private static readonly FolderView rootFolderView = new (1000);
        private static readonly PropertySet sharedFoldersPropertySet = new (BasePropertySet.FirstClassProperties) { ExchangeHelper.PidTagWlinkAddressBookEID };
        /// <summary>
        /// Navigation links are associated (hidden) items, so a normal traversal of the folder
        /// would not return them. The address-book entry id has to be requested explicitly because
        /// first-class properties do not include it.
        /// </summary>
        private static readonly ItemView sharedFoldersItemView = new (1000) { PropertySet = sharedFoldersPropertySet, Traversal = ItemTraversal.Associated };

        private readonly string[] folderClassNames = [ExchangeHelper.CalendarFolderClassName];

        private readonly string accountEmailAddress;
        private readonly string accountDisplayName;
        private readonly ICalendarAccountDbContext accountDbContext;
        private readonly ITelemetry telemetry;
        private readonly FolderId rootFolderId;

        public ExchangeCalendarFolderHierarchySynchronizer(
            ICalendarAccountDbContext accountDbContext,
            ICalendarFolderStructure folderStructure,
            ExchangeService exchangeService,
            OfficeSuite.Framework.ILogger logger,
            IAccountEmailAddressService accountEmailAddressService,
            ITelemetry telemetry)
            : base(folderStructure, exchangeService, logger)
        {
            this.accountDbContext = accountDbContext;
            this.telemetry = telemetry;
            this.accountEmailAddress = accountEmailAddressService.GetCurrentAccountEmailAddress();
            this.accountDisplayName = accountEmailAddressService.GetCurrentAccountDisplayName();
            // Built with the account address so the root lookup targets this mailbox explicitly.
            this.rootFolderId = new FolderId(WellKnownFolderName.Root, accountEmailAddress);
        }

        protected override WellKnownFolderName RootWellKnownFolderName => WellKnownFolderName.MsgFolderRoot;

        protected override string[] FolderClassNames => folderClassNames;

        protected override PropertySet GetPropertySet()
        {
            return ExchangeHelper.CalendarFolderPropertySet;
        }

        protected override IReadOnlyList<Folder> GetAllFolders()
        {
            return accountDbContext.Folders.AsEnumerable().ToList();
        }

        protected override void DeleteFolders(IReadOnlyList<Folder> folders)
        {
            accountDbContext.Folders.Delete(folders);
        }

        protected override void SaveChanges(Folder cacheFolder)
        {
            if (cacheFolder.IsNew)
            {
                accountDbContext.Folders.Insert(new[] { cacheFolder });
            }
            else
            {
                accountDbContext.Folders.Update(new[] { cacheFolder });
            }
        }

        protected override Folder GetRootFolder()
        {
            // The cached root is the single row with a null Id. SingleOrDefault throws if more
            // than one such row exists.
            return accountDbContext.Folders.Find(FolderColumn.Id, null).SingleOrDefault();
        }

        protected override Folder GetFolder(string uniqueId)
        {
            return accountDbContext.Folders.Find(FolderColumn.RemoteId, uniqueId).FirstOrDefault();
        }

        /// <summary>
        /// Returns the mailbox's own folders plus one default calendar per shared principal that
        /// could be resolved. The root is passed through unchanged.
        /// </summary>
        protected override (Microsoft.Exchange.WebServices.Data.Folder? remoteRootFolder, IReadOnlyList<Microsoft.Exchange.WebServices.Data.Folder> remoteFolders) GetRemoteFolders(ExchangeService exchangeService, CancellationToken cancellationToken)
        {
            var remote = base.GetRemoteFolders(exchangeService, cancellationToken);
            var remoteRootFolder = remote.remoteRootFolder;

            IReadOnlyList<CalendarFolder> otherUsersFolders = GetSharedCalendarFolders(exchangeService);
            var allRemoteFolders = remote.remoteFolders.Union(otherUsersFolders).ToList();

            return (remoteRootFolder, allRemoteFolders);
        }

        /*
         * Reference: https://learn.microsoft.com/en-us/exchange/client-developer/exchange-web-services/mapi-extended-properties-sharing
         *
         * PidTagWlinkAddressBookEID: EntryID for Exchange Distribution List or User.
         *   Type: PidTagWlinkAddressBookEID (0x6854)
         *   Type: PtypBinary (0x0102)
         * PidTagWlinkType: The type of the link.
         *   0x00 - WL_LINK_TYPE_NORMAL_LINK - The link is a regular link with URL available at PidTagWlinkUrl.
         *   0x01 - WL_LINK_TYPE_GO_URL - The link is a special GO URL with the information available in PidTagWlinkProviderID, PidTagWlinkFlags, and PidTagWlinkOrdinal.
         *   0X02 - WL_LINK_TYPE_EMAB - The link is addressbook-based and is a representation of another user. [MS-OXOCFG] Section 2.2.1.4.16.1.14.1
         * Type: WlinkType (0x6849)
         * Type: PtypInteger32 (0x0003)
         * 
         * PidTagWlinkGroupName - String
         *   - Type: WlinkGroupName (0x6851)
         *   - Type: PtypString8 (0x001E)
         * 
         * Folder properties that are shareable using the WLink interface:
         *   - PidTagDisplayName ([MS-OXCFOLD] section 2.2.2.2.1.10) Property that is shareable using the WLink interface. 
         *   - PidTagContainerClass ([MS-OXCFOLD] section 2.2.2.2.1.1) Property that is shareable using the WLink interface.
         *   - PidTagComment ([MS-OXCFOLD] section 2.2.2.2.1.9) Property that is shareable using the WLink interface.
         */
        private IReadOnlyList<CalendarFolder> GetSharedCalendarFolders(ExchangeService service)
        {
            var otherUsersCalendarFolders = new List<CalendarFolder>();

            var findViewResult = service.FindFolders(rootFolderId, commonViewsSearchFilter, rootFolderView);
            // With no "Common Views" folder, or more than one match, there are no links to
            // inspect, so no shared calendars are returned.
            if (findViewResult.Folders.Count != 1)
            {
                return otherUsersCalendarFolders;
            }

            // Each returned item is a navigation link pointing to another user's calendar.
            var itemsFindResults = findViewResult.Folders[0].FindItems(sharedFolderSearchFilter, sharedFoldersItemView);
            foreach (var item in itemsFindResults.Items)
            {
                // Declared before the try so the error log can say which principal failed.
                string? principalEmail = null;

                try
                {
                    if (item.TryGetProperty(ExchangeHelper.PidTagWlinkAddressBookEID, out byte[] addressBookBytes))
                    {
                        string? addressBookString = null;
                        // Scans backwards from the second-to-last byte to the last zero byte. The
                        // text after that zero is the directory address used for name resolution.
                        for (int i = addressBookBytes.Length - 2; i != 0; i--)
                        {
                            // In Microsoft's documentation it says the PidTagWlinkAddressBookEID is only a string containing the email.
                            // The ASCII first character is set when the email is in Exchange structure.
                            // For example '/o=ExchangeLabs/ou=Exchange Administrative Group (FYDIBOHF23SPDLT)/cn=Recipients/cn=<recipient>'.
                            // We need this to call the ResolveName method later.
                            if (addressBookBytes[i] == 0)
                            {
                                // The final byte is left out of the string. Example: with 20 bytes
                                // and a zero at index 5, bytes 6 to 18 (13 characters) are read.
                                addressBookString = Encoding.ASCII.GetString(addressBookBytes, i + 1, addressBookBytes.Length - (i + 2));
                                break;
                            }

                            // PidTagWlinkAddressBookEID can also contain a NBO long, which represents the folder's DisplayName.
                            // We will find the zero from the end of the array (0 - 3 bytes)
                        }

                        // An entry with no zero byte in range, or with an empty tail, is skipped
                        // silently.
                        if (!string.IsNullOrEmpty(addressBookString))
                        {
                            // Resolves the directory address to an SMTP mailbox. If nothing
                            // resolves, the link is skipped.
                            var nameResolution = service.ResolveName(addressBookString, ResolveNameSearchLocation.DirectoryOnly, true).FirstOrDefault();
                            if (nameResolution is not null)
                            {
                                principalEmail = nameResolution.Mailbox.Address;

                                // Binds the principal's default Calendar rather than the linked
                                // folder itself, so each principal contributes at most one folder
                                // per link.
                                FolderId folderId = new FolderId(WellKnownFolderName.Calendar, principalEmail);
                                CalendarFolder remoteFolder = CalendarFolder.Bind(service, folderId, GetPropertySet());
                                // The principal fields mark this folder as shared. GetCacheFolder
                                // and IsChildOfRoot rely on PrincipalAddress being set.
                                remoteFolder.PrincipalAddress = principalEmail;
                                remoteFolder.PrincipalName = nameResolution.Contact?.DisplayName;
                                otherUsersCalendarFolders.Add(remoteFolder);
                            }
                        }
                    }
                }
                catch (Exception ex) when (ex.IsSpoolerHandledException())
                {
                    // Spooler-handled exceptions must reach the caller and are not swallowed per
                    // link.
                    throw;
                }
                catch (ServiceResponseException srex) when (srex.ErrorCode == ServiceError.ErrorFolderNotFound)
                {
                    // Ignore this exception as it is valid.
                    // The user shared a folder with me but has deleted it since then.
                }
                catch (Exception ex)
                {
                    // A failure on one link is logged and the loop continues, so one broken share
                    // does not hide the others.
                    if (string.IsNullOrEmpty(principalEmail))
                    {
                        logger.LogError("Failed to get shared principal with the following exception:", ex);
                    }
                    else
                    {
                        logger.LogError($"Failed to get shared folder for principal {principalEmail} with the following exception:", ex);
                    }

                    if (ex is ServiceResponseException srex)
                    {
                        logger.LogServiceResponseException(srex);
                        telemetry.SendServiceResponseException(srex, "GetSharedCalendarFolders");
                    }
                    else
                    {
                        logger.LogError(ex);
                        telemetry.SendException(ex, false);
                    }
                }
            }

            return otherUsersCalendarFolders;
        }

        private UserPrivileges GetUserPrivileges(Microsoft.Exchange.WebServices.Data.Folder remoteFolder)
        {
            // ReadAvailability is always granted, so even a folder with no rights still exposes
            // free/busy.
            UserPrivileges userPrivileges = UserPrivileges.ReadAvailability;

            // Calculate folder's EffectiveRights
            if (remoteFolder.EffectiveRights.HasFlag(EffectiveRights.CreateContents))
            {
                userPrivileges |= UserPrivileges.WriteContent;
            }

            if (remoteFolder.EffectiveRights.HasFlag(EffectiveRights.CreateHierarchy))
            {
                userPrivileges |= UserPrivileges.Bind;
            }

            if (remoteFolder.EffectiveRights.HasFlag(EffectiveRights.Delete))
            {
                userPrivileges |= UserPrivileges.Unbind;
            }

            if (remoteFolder.EffectiveRights.HasFlag(EffectiveRights.Modify))
            {
                userPrivileges |= UserPrivileges.WriteProperties;
            }

            if (remoteFolder.EffectiveRights.HasFlag(EffectiveRights.Read))
            {
                userPrivileges |= UserPrivileges.Read;
            }

            // This is needed especially on iOS, where we mark read the items.
            // with only ReadAvailability privileges, we can't mark read the items.
            // we are doing this job for Exchange users, since it seems Microsoft doesn't add both flags
            // reference: https://stackoverflow.com/questions/2292133/limited-permissions-for-shared-calendar-in-exchange
            FolderPermission? userPermission = remoteFolder.Permissions
                .FirstOrDefault(x => x.UserId?.PrimarySmtpAddress == accountEmailAddress);

            // Rights granted through the folder's permission entry for this account are added on
            // top of EffectiveRights, never removed. The match uses this account's primary SMTP
            // address.
            if (userPermission is not null)
            {
                // Folder's Code Permissions
                if (userPermission.CanCreateItems)
                {
                    userPrivileges |= UserPrivileges.WriteContent;
                }
                if (userPermission.CanCreateSubFolders)
                {
                    userPrivileges |= UserPrivileges.Bind;
                }
                if (userPermission.DeleteItems != PermissionScope.None)
                {
                    userPrivileges |= UserPrivileges.Unbind;
                }
                if (userPermission.EditItems != PermissionScope.None)
                {
                    userPrivileges |= UserPrivileges.WriteProperties;
                }
            }

            return userPrivileges;
        }

        /// <summary>
        /// Builds or refreshes the cache row for a remote folder. An existing row is matched by
        /// remote UniqueId; otherwise a new row is created with the defaults below.
        /// </summary>
        protected override Folder GetCacheFolder(Microsoft.Exchange.WebServices.Data.Folder remoteFolder)
        {
            Folder? cacheFolder = GetFolder(remoteFolder.Id.UniqueId);
            UserPrivileges userPrivileges = GetUserPrivileges(remoteFolder);
            
            // The extended folder flags are applied after rights are calculated, so this mask
            // overrides any write rights granted by EffectiveRights or the permission entry. Read
            // flags are kept.
            if (remoteFolder.TryGetProperty(ExchangeHelper.PR_EXTENDED_FOLDER_FLAGS, out object permissionObject) &&
                permissionObject is byte[] permissionBytes &&
                permissionBytes.Length > 3 &&
                (permissionBytes[2] & 0x40) > 0)
            {
                // The folder is flagged as not writable
                userPrivileges &= ~(UserPrivileges.WriteContent | UserPrivileges.Bind | UserPrivileges.Unbind | UserPrivileges.WriteProperties);
            }

            string? userPrincipal = null;
            string? principalRoot = null;
            bool isCurrentPrincipal = true;
            // Only calendar folders get principal data. Other folder types keep null principal
            // fields and IsCurrentPrincipal stays true.
            if (remoteFolder is CalendarFolder calendarFolder)
            {
                // An empty PrincipalAddress means the folder belongs to this mailbox. Shared
                // folders carry the address assigned when they were bound.
                if (string.IsNullOrEmpty(calendarFolder.PrincipalAddress))
                {
                    userPrincipal = accountEmailAddress;
                    principalRoot = accountDisplayName;
                }
                else
                {
                    userPrincipal = calendarFolder.PrincipalAddress;
                    principalRoot = calendarFolder.PrincipalName;
                    isCurrentPrincipal = false;
                }
            }

            // Display defaults such as colour, expansion and check state are set only on first
            // creation, so user changes survive later syncs.
            if (cacheFolder is null) 
            {
                cacheFolder = new()
                {
                    IsExpanded = true,
                    SyncStatus = SyncStatus.SyncServerToClient,
                    ResourceTypes = ResourceTypes.Collection | ResourceTypes.Calendar,
                    Components = CalendarComponents.VEvent,
                    Color = OfficeSuite.Organizer.Core.Colors.AppealingColors.NextColor,
                    IsChecked = true
                };
            }

            // Server-derived fields are rewritten on every sync, so renames and rights changes
            // overwrite the cached values.
            cacheFolder.Local = false;
            cacheFolder.Name = remoteFolder.DisplayName;
            cacheFolder.RemoteId = remoteFolder.Id.UniqueId;
            cacheFolder.ClearFolderFlags(FolderFlags.LocalOnly);
            cacheFolder.UserPrivileges = userPrivileges;
            cacheFolder.IsCurrentPrincipal = isCurrentPrincipal;
            cacheFolder.UserPrincipal = userPrincipal;
            cacheFolder.PrincipalRoot = principalRoot;
            // The name is checked for null first, so folders without a well-known name are never
            // marked as the default calendar.
            cacheFolder.DefaultCalendar = remoteFolder.WellKnownFolderNameAsString is not null &&
                                          remoteFolder.WellKnownFolderName == WellKnownFolderName.Calendar;

            return cacheFolder;
        }

        protected override bool IsChildOfRoot(Microsoft.Exchange.WebServices.Data.Folder remoteFolder, Microsoft.Exchange.WebServices.Data.Folder remoteParentFolder, Microsoft.Exchange.WebServices.Data.Folder remoteRootFolder)
        {
            // Exchange users can share their calendar folders to other users and the shared folders can be nested into user's folders
            // In this case the current user will have this hierarchy: Calendar/User1/Calendar/User2 where Calendar/User2 are shared and the Calendar/User1 are not
            // Bellow logic will ensure that the second level shared folders are at first level too

            return base.IsChildOfRoot(remoteFolder, remoteParentFolder, remoteRootFolder) ||
                   remoteFolder is CalendarFolder calendarFolder && calendarFolder.PrincipalAddress is not null;
        }

        /// <summary>
        /// Relies on a cached root row already existing. It updates only the remote id, change key
        /// and owner fields.
        /// </summary>
        protected override void UpdateRootFolder(Microsoft.Exchange.WebServices.Data.Folder remoteRootFolder)
        {
            var cacheRootFolder = GetRootFolder();
            cacheRootFolder.RemoteId = remoteRootFolder.Id.UniqueId;
            cacheRootFolder.RemoteVersionId = remoteRootFolder.Id.ChangeKey;

            cacheRootFolder.IsCurrentPrincipal = true;
            cacheRootFolder.UserPrincipal = accountEmailAddress;
            cacheRootFolder.PrincipalRoot = accountDisplayName;

            accountDbContext.Folders.Update(cacheRootFolder);
        }
    }
}
