/*
 * User preferences that can be loaded and saved, holding the flag for skipping the permanent
 * delete confirmation.
 */
using GalreRex.Mail.Common.Interfaces;

namespace GalreRex.Mail.Wpf.Core
{
    public interface IUserSettings: ILoadable, ISaveable
    {
        bool SkipConfirmPermanentDeleteOfMessage { get; set; }
    }
}
