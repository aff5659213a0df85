/*
 * Holds the profile image of the current BrivoVia user for display. The image is loaded once when
 * the window reports it has loaded, and then reloaded on each user-info change. Dispose detaches
 * the event handler.
 */
#nullable enable
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Login.Bag;
using Prism.Mvvm;
using MiraLor.AppMode;
using MiraLor.Cloud;

namespace MiraLor.ViewModels;

public class AvatarViewModel : BindableBase, IDisposable
{
    private readonly IBrivoViaService brivoViaService;
    private readonly IProfileImages profileImages;
    private readonly ILogger logger;
    private ImageSource? profileImage;
    private bool windowLoaded;
    private bool disposed;

    public AvatarViewModel(IBrivoViaService brivoViaService, IProfileImages profileImages, IApplicationModeViewModel applicationMode, ILogger logger)
    {
        this.brivoViaService = brivoViaService;
        this.profileImages = profileImages;
        this.logger = logger;
        this.ApplicationMode = applicationMode;

        this.brivoViaService.UserInfoChanged += this.BrivoViaServiceUserInfoChanged;
    }

    public ImageSource? ProfileImage
    {
        get => this.profileImage;
        private set => this.SetProperty(ref this.profileImage, value);
    }

    public IApplicationModeViewModel ApplicationMode { get; }

    public async Task OnWindowLoaded()
    {
        // The flag is set before the await, so user changes that arrive while the first load runs
        // also start a load.
        this.windowLoaded = true;
        await this.LoadAvatarImageAsync(this.brivoViaService.User);
    }

    public void Dispose()
    {
        this.Dispose( true );
        GC.SuppressFinalize( this );
    }

    protected virtual void Dispose( bool disposing )
    {
        if (!disposed)
        {
            if (disposing)
            {
                this.brivoViaService.UserInfoChanged -= this.BrivoViaServiceUserInfoChanged;
            }

            disposed = true;
        }
    }

    private void BrivoViaServiceUserInfoChanged(object? sender, MiraLor.EventArguments.UserInfoArgs e)
    {
        // Changes that arrive before the window loads are skipped; OnWindowLoaded later loads
        // whatever user is current at that point.
        if (this.windowLoaded)
        {
            // An event handler cannot await, so the load runs unawaited and Forget passes any
            // failure to the logger.
            LoadAvatarImageAsync( e.NewUser ).Forget( this.logger );
        }
    }

    private async Task LoadAvatarImageAsync(User user)
    {
        // A logged-out user clears the image. CancellationToken.None means a load cannot be
        // cancelled.
        if (user.IsLogged)
        {
            ProfileImage = await this.profileImages.GetUserProfileImage(user.Account, user.ProfileImageUrl, CancellationToken.None);
        }
        else
        {
            ProfileImage = null;
        }
    }
}
