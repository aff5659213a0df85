/*
 * Holds WPF command bindings as a non-generic ICollection, passing Count, synchronization, copying
 * and enumeration through to a private list of CommandBinding. A binding is built by asking the
 * injected factory for a handler by the routed command's Name, then wiring that handler's Executed
 * and CanExecute into a new CommandBinding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using OfficeSuite.Organizer.Wpf.Commands;
using GalreRex.Mail.Wpf.Commands;

namespace OfficeSuite.Organizer.App.Commands
{
    public class MailClientCommandBindings : ICollection
    {
        /// <summary>
        /// Maps a command name to its handler; CreateCommandBinding calls it once per binding it
        /// builds.
        /// </summary>
        private readonly Func<string, IRoutedCommandHandler> commandHandlerFactory;
        private List<CommandBinding> commandBindings = new List<CommandBinding>();
        private object syncRoot = new Object();

        public MailClientCommandBindings(Func<string, IRoutedCommandHandler> commandHandlerFactory)
        {
            this.commandHandlerFactory = commandHandlerFactory;
        }

        private CommandBinding CreateCommandBinding(RoutedCommand command)
        {
            // The lookup key is the command's Name, not the command object, so two commands that
            // share a Name are resolved through the same key.
            IRoutedCommandHandler handler = commandHandlerFactory(command.Name);
            return new CommandBinding(command, handler.Executed, handler.CanExecute);
        }

        // ICollection interfaces:

        public int Count
        {
            get { return commandBindings.Count; }
        }

        public bool IsSynchronized
        {
            get
            {
                // Reports the inner List's flag, which is false for List<T>, so callers touching
                // the collection from several threads must lock on SyncRoot themselves.
                return ((ICollection)commandBindings).IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return ((ICollection)commandBindings).SyncRoot;
            }
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)commandBindings).CopyTo(array, index);
        }

        // IEnumerable interfaces:

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)commandBindings).GetEnumerator();
        }
    }
}
