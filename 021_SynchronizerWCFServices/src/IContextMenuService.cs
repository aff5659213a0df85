/*
 * Contract for the shell context menu: clients ask whether to show a menu, fetch its items and
 * report a click, all as request-reply calls. The two calls that can fail declare ErrorInfo as
 * their typed fault.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Synchronizer.WCF.Services.DataContracts;

namespace Synchronizer.WCF.Services
{
    /// <summary>
    /// Clients must use a sessionful channel.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IContextMenuService
    {
        [OperationContract(IsOneWay = false)]
        bool CanShowContextMenu(string[] selectedPaths);

        [FaultContract(typeof(ErrorInfo))]
        [OperationContract(IsOneWay = false)]
        IEnumerable<MenuItem> GetMenuItems(string[] selectedPaths);

        [FaultContract(typeof(ErrorInfo))]
        [OperationContract(IsOneWay = false)]
        void ClickMenuItem(string[] selectedPaths, int menuItemId);
    }
}
