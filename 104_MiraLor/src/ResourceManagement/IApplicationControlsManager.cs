/*
 * Abstract contract for an application's command catalog: it maps names to routed commands, keeps
 * some names out of serialization, sets up descriptors and exposes the command order.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace MiraLor.ResourceManagement
{
    public abstract class IApplicationControlsManager
    {
        public abstract string ApplicationCommandsName { get; }
        public abstract string CodeFilePrefix { get; }

        public abstract RoutedCommand StringToCommand(string str);
        public abstract bool ShouldSerializeCommand(string str);
        public abstract void InitializeCommandDescriptors();
        public abstract List<string> GetCommandsOrder();
    }
}
