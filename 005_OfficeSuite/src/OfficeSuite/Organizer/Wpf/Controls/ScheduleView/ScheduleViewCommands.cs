/*
 * Hands out one RoutedUICommand per CommandId member, creating each on first request and caching
 * it in an array indexed by the enum value. The public property goes through EnsureCommand, which
 * builds the command under a lock so that concurrent first calls share one instance. The command's
 * name and text are both the enum member name, and ScheduleViewCommands is its owner type.
 */
using System;
using System.Windows.Input;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView
{
    /// <summary>
    /// This class implements Command Library for the schedule view.
    /// </summary>
    public static class ScheduleViewCommands
    {
        private enum CommandId : byte
        {
            SelectAppointment
        }

        /// <summary>
        /// The array length comes from the member count, so with the default consecutive values
        /// starting at zero, each member's value is a valid index.
        /// </summary>
        private static readonly int CommandsCount = Enum.GetNames(typeof(CommandId)).Length;
        private static readonly RoutedUICommand[] InternalCommands = new RoutedUICommand[CommandsCount];


        /// <summary>
        /// Select appointment
        /// </summary>
        public static RoutedUICommand SelectAppointment
        {
            get
            {
                return EnsureCommand(CommandId.SelectAppointment);
            }
        }

        //
        // === Private methods ===
        //

        private static RoutedUICommand EnsureCommand(CommandId commandId)
        {
            int id = (byte)commandId;

            // Returns null for a value that has no slot, such as a number cast to CommandId that
            // lies outside the enum.
            if (id < 0 || id >= CommandsCount)
            {
                return null;
            }

            lock (InternalCommands.SyncRoot)
            {
                if (InternalCommands[id] == null)
                {
                    RoutedUICommand command = new RoutedUICommand(
                        GetUIText(commandId),
                        commandId.ToString(),
                        typeof(ScheduleViewCommands));

                    InternalCommands[id] = command;
                }
            }
            return InternalCommands[id];
        }

        /// <summary>
        /// Get the UI text for the specified command.
        /// </summary>
        /// <param name="commandId">Command</param>
        /// <returns>Text or null</returns>
        private static string GetUIText(CommandId commandId)
        {
            return commandId.ToString();
        }
    }
}
