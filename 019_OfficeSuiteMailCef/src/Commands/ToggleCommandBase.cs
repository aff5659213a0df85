using System;
using System.ComponentModel;

namespace OfficeSuite.Mail.Cef.Commands
{
    /// <summary>
    /// Extends <see cref="CommandBase"/> and adds support for toggle actions.
    /// This type of commands are the ones that reflect a state (eg, Bold, Italic, OrderedList, ...).
    /// </summary>
    public abstract class ToggleCommandBase : CommandBase
    {
        /// <summary>
        /// Starts false, so the first update reports false as the previous value.
        /// </summary>
        protected bool lastValue;

        #region CommandBase

        /// <summary>
        /// ToggleStateChanged is raised on every update, even when the state is unchanged.
        /// lastValue is written afterwards, so handlers receive the previous value.
        /// </summary>
        protected override void OnUpdateCommandsState()
        {
            var state = GetToggleState();
            OnToggleStateChanged(new PropertyChangedEventArgs<bool>(lastValue, state));
            lastValue = state;
        }

        #endregion

        #region ToggleCommandBase

        /// <summary>
        /// Determines what is the current toggle state of this command.
        /// </summary>
        /// <returns>returns true if the command is in check-state; returns false otherwise</returns>
        protected abstract bool GetToggleState();

        #endregion

        public event EventHandler<PropertyChangedEventArgs<bool>> ToggleStateChanged;

        protected virtual void OnToggleStateChanged(PropertyChangedEventArgs<bool> e)
        {
            ToggleStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Leaves lastValue unchanged, so it can be called at any time to get a snapshot.
        /// </summary>
        public PropertyChangedEventArgs<bool> GetEventArgs()
        {
            return new PropertyChangedEventArgs<bool>(lastValue, GetToggleState());
        }

        #region Constructors

        public ToggleCommandBase(HtmlEditor htmlEditor) : base(htmlEditor) { }

        #endregion
    }
}
