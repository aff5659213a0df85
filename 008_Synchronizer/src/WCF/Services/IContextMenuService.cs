/*
 * Session-based contract for the shell menu: callers ask whether to show a menu, fetch its items,
 * then report a clicked item id; only ClickMenuItem declares an ErrorInfo fault.
 */
using Synchronizer.WCF.Services.DataContracts;
using System.Collections.Generic;
using System.ServiceModel;

namespace Synchronizer.WCF.Services
{
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IContextMenuService
    {
        [OperationContract(IsOneWay = false)]
        bool CanShowContextMenu(string[] selectedPaths);

        [OperationContract(IsOneWay = false)]
        IEnumerable<MenuItem> GetMenuItems(string[] selectedPaths);

        [FaultContract(typeof(ErrorInfo))]
        [OperationContract(IsOneWay = false)]
        void ClickMenuItem(string[] selectedPaths, int menuItemId);
    }
}
