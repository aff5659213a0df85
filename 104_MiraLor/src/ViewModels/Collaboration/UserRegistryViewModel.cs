/*
 * Keeps the list of collaborators present on a file, keyed by client id, and fills in their
 * display names, initials, emails and photos. New users are first filled from a cache keyed by
 * account, device and session. Those still missing info trigger one batched refresh queued at
 * background dispatcher priority. The refresh fills entries for the signed-in account locally,
 * then requests the rest from the collaboration service and stores the answers in the cache.
 * Anyone still without info gets generic guest values, so every user ends up marked as loaded.
 * HasAnyVisibleUsers is re-raised after each change that can affect it.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using OfficeSuite.BrivoVia.Data;
using QuareFen.Core.Contracts.Extensions;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using MiraLor.Cloud;
using Prism.Mvvm;

namespace MiraLor.ViewModels.Collaboration;

public class UserRegistryViewModel(string fileAccount, string fileId, IBrivoViaService brivoViaService,
    ILogger logger, Func<IProfileImages> profileImages, IDeviceIdService deviceIdService) : BindableBase
{
    private readonly string fileAccount = fileAccount;
    private readonly string fileId = fileId;
    private readonly IBrivoViaService brivoViaService = brivoViaService;
    private readonly ILogger logger = logger;
    private readonly Func<IProfileImages> profileImages = profileImages;
    private readonly IDeviceIdService deviceIdService = deviceIdService;
    private readonly ObservableCollection<CollaborationUserViewModel> usersData = new();
    /// <summary>
    /// Cache of resolved account details plus photo; entries are per session because the client id
    /// is part of the key.
    /// </summary>
    private Dictionary<UserOnDeviceKey, UserInfo> accountsCache = new();
    /// <summary>
    /// Pending refresh, or null when none is queued; used to coalesce many additions into one
    /// refresh.
    /// </summary>
    private DispatcherOperation lastRefreshInfoOperation;

    public ObservableCollection<CollaborationUserViewModel> Users => usersData;

    /// <summary>
    /// Counts only users that are online and already have their info, so a user is not shown while
    /// still unresolved.
    /// </summary>
    public bool HasAnyVisibleUsers => Users.Any(c => c.IsOnline && c.InfoLoaded);

    /// <summary>
    /// Ignores a client id that is already listed, so repeated join notifications do not create
    /// duplicates.
    /// </summary>
    public void AddUser(int clientId, string userId, string deviceId, string userSign, ICommand goToLocationCommand)
    {
        int index = FindUserIndex(clientId);
        if (index == -1)
        {
            CollaborationUserViewModel userVM = new(userId, deviceId, userSign, clientId, true, goToLocationCommand);
            UpdateAccountInfoFromCache(userVM);
            usersData.Add(userVM);
            ScheduleRefreshInfos();
        }
    }

    /// <summary>
    /// Unlike AddUser, this does not check for client ids already in the list.
    /// </summary>
    public void AddUsers(IEnumerable<CollaborationUserViewModel> users)
    {
        foreach (CollaborationUserViewModel u in users)
        {
            UpdateAccountInfoFromCache(u);
        }

        usersData.AddRange(users);
        ScheduleRefreshInfos();
    }

    public void RemoveUser(int clientId)
    {
        int index = FindUserIndex(clientId);
        if (index != -1)
        {
            usersData.RemoveAt(index);
            RaisePropertyChanged(nameof(HasAnyVisibleUsers));
        }
    }

    public void ChangeUserOnline(int clientId, bool isOnline)
    {
        int index = FindUserIndex(clientId);
        if (index != -1)
        {
            usersData[index].IsOnline = isOnline;
            RaisePropertyChanged(nameof(HasAnyVisibleUsers));
        }
    }

    /// <summary>
    /// Linear scan returning the position of the first user with that client id, or -1 when none
    /// matches.
    /// </summary>
    private int FindUserIndex(int clientId)
    {
        return usersData.Select((item, index) => new { Item = item, Index = index })
            .FirstOrDefault(i => i.Item.ClientId == clientId)?.Index ?? -1;
    }

    /// <summary>
    /// Yields null for an empty URL or for any failure while loading, so a missing photo never
    /// interrupts a refresh.
    /// </summary>
    private async Task<ImageSource> TryLoadUserPhoto(string account, string photoUrl)
    {
        try
        {
            return string.IsNullOrEmpty(photoUrl)
                ? null
                : await (profileImages().GetUserProfileImage(account, photoUrl, CancellationToken.None));
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// On a cache miss nothing changes and InfoLoaded keeps its value, which is how RefreshInfos
    /// finds users still to resolve.
    /// </summary>
    private void UpdateAccountInfoFromCache(CollaborationUserViewModel userVM)
    {
        UserOnDeviceKey key = new(userVM.UserId, userVM.DeviceId, userVM.ClientId);
        if (accountsCache.TryGetValue(key, out UserInfo user))
        {
            AccountInfo info = user.accountInfo;
            userVM.UserInitials = info.Initials;
            userVM.Name = info.FullName;
            userVM.Email = info.Email;
            userVM.Image = user.image;

            // Cached entries may lack initials or a name; this fills the gaps with guest values.
            GenerateAccountInfo(userVM);

            userVM.InfoLoaded = true;
            RaisePropertyChanged(nameof(HasAnyVisibleUsers));
        }
    }

    /// <summary>
    /// Queues at most one refresh at a time; the field is cleared inside the callback before
    /// refreshing, so users added while a refresh runs queue a fresh one.
    /// </summary>
    private void ScheduleRefreshInfos()
    {
        if (lastRefreshInfoOperation is null)
        {
            // Uses the dispatcher of the calling thread; Background priority lets a burst of
            // additions land in the list before the refresh runs.
            lastRefreshInfoOperation = Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, () =>
            {
                lastRefreshInfoOperation = null;
                RefreshInfos();
            });
        }
    }

    /// <summary>
    /// Users on the signed-in account are resolved locally rather than through the service, with a
    /// name format that tells this device apart from the user's other devices.
    /// </summary>
    private async Task RefreshSelfInfos()
    {
        var myAccountId = brivoViaService?.User?.Account;
        if (string.IsNullOrEmpty(myAccountId))
            return;

        var myDeviceId = deviceIdService.GetDeviceId();
        var myName = brivoViaService.User.Name;
        if (string.IsNullOrEmpty(myName))
            myName = SharedStrings.UnknownAuthor;

        ImageSource myImage = null;
        // Materialised so that the awaits and cache updates below do not re-run the query.
        var users = usersData.Where(u => !u.InfoLoaded && u.UserId.Equals(myAccountId)).ToList();
        foreach (var u in users)
        {
            var key = new UserOnDeviceKey(u.UserId, u.DeviceId, u.ClientId);
            var formatNameString = myDeviceId.Equals(u.DeviceId) ? SharedStrings.NameWithYouOnThisDeviceFormat : SharedStrings.NameWithYouOnOtherDeviceFormat;
            var info = new AccountInfo { Initials = "Me", FullName = string.Format(formatNameString, myName) };

            // The photo is fetched once and reused for every session of this account; a null
            // result is retried on the next iteration.
            myImage ??= await TryLoadUserPhoto(brivoViaService.User.Account,
                brivoViaService.User.ProfileImageUrl);

            accountsCache[key] = new UserInfo(info, myImage);
            UpdateAccountInfoFromCache(u);
        }
    }

    /// <summary>
    /// For example, a user with client id 7 and no name gets the guest name format filled with 7.
    /// </summary>
    private void GenerateAccountInfo(CollaborationUserViewModel vm)
    {
        // if the user initials are missing
        // put a generic one for guest user
        if (string.IsNullOrEmpty(vm.UserInitials))
            vm.UserInitials = SharedStrings.GuestCollaboratorInitials;

        // if the user name is missing
        // put a generic user name
        if (string.IsNullOrEmpty(vm.Name))
            vm.Name = string.Format(SharedStrings.GuestCollaboratorNameWithIdFormat, vm.ClientId);

        vm.InfoLoaded = true;
    }

    /// <summary>
    /// Runs as an async void dispatcher callback, so every failure is caught and logged here;
    /// affected users stay unloaded until a later addition queues another refresh.
    /// </summary>
    private async void RefreshInfos()
    {
        try
        {
            await RefreshSelfInfos();
            var usersWithoutAccountInfo = usersData.Where(u => !u.InfoLoaded);
            if (usersWithoutAccountInfo.Count() > 0)
            {
                // Snapshot of the users lacking info right now; without it the lazy query would be
                // re-evaluated after the awaits and miss users that change meanwhile.
                usersWithoutAccountInfo = usersWithoutAccountInfo.ToList();

                // The client id goes out as a string session id and is parsed back from each reply
                // to rebuild the cache key.
                var filesDeviceSessionSign = usersWithoutAccountInfo.Select(u => new AccountDeviceInfoRequestItem
                {
                    AccountId = u.UserId,
                    DeviceId = u.DeviceId,
                    SessionId = u.ClientId.ToString(),
                    Signature = u.UserSign
                });
                var accountDeviceInfos = await brivoViaService.Api.GetAccountDeviceInfos(
                    brivoViaService.User?.Account ?? string.Empty, 
                    brivoViaService.User?.Token ?? string.Empty, 
                    fileAccount, 
                    fileId, 
                    filesDeviceSessionSign, 
                    CancellationToken.None);
                {
                    // Replies with a missing id, no account details or a session id that is not an
                    // integer are skipped, which leaves those users for the fallback below.
                    foreach (AccountDeviceInfo accountInfo in accountDeviceInfos)
                    {
                        //check for null
                        if (string.IsNullOrEmpty(accountInfo.AccountId) || string.IsNullOrEmpty(accountInfo.DeviceId)
                                                                        || accountInfo.AccountInfo == null ||
                                                                        !int.TryParse(accountInfo.SessionId, out var sessionId))
                            continue;

                        var image = await TryLoadUserPhoto(accountInfo.AccountId,
                            accountInfo.AccountInfo.PhotoUrl);

                        UserOnDeviceKey key = new(accountInfo.AccountId, accountInfo.DeviceId, sessionId);
                        accountsCache[key] = new UserInfo(accountInfo.AccountInfo, image);
                    }
                }

                foreach (var u in usersWithoutAccountInfo)
                {
                    // update the accountInfo
                    UpdateAccountInfoFromCache(u);
                    // Users the service did not answer for get guest values, which marks them
                    // loaded so they are not requested again.
                    if (!u.InfoLoaded)
                    {
                        logger.LogWarn($"No information returned for collaborator with accountId:{u.UserId} on deviceId:{u.DeviceId}");
                        GenerateAccountInfo(u);
                    }
                }
            }

            RaisePropertyChanged(nameof(HasAnyVisibleUsers));
        }
        catch (Exception ex)
        {
            logger.LogError("Failed UserRegistryViewModel.RefreshInfos");
            logger.LogError(ex);
        }
    }

    /// <summary>
    /// Record struct, so keys compare by value across all three fields and can be used as
    /// dictionary keys.
    /// </summary>
    private record struct UserOnDeviceKey(string accountId, string deviceId, int sessionId);

    private record struct UserInfo(AccountInfo accountInfo, ImageSource image);
}
