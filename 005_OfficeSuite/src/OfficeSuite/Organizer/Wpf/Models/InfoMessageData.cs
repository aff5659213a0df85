/*
 * Holds an info message's icon, message and type for data binding, raising change notifications
 * through Prism's BindableBase. Icon and MessageType notify only when the new value differs, while
 * Message notifies on every set.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Wpf.Enums;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.Models
{
    public class InfoMessageData : BindableBase
    {
        private InfoIcon _icon;
        public InfoIcon Icon
        {
            get => _icon;
            set
            {
                if(_icon != value)
                {
                    _icon = value;
                    RaisePropertyChanged(nameof(Icon));
                }
            }
        }

        private InfoMessage _message;
        public InfoMessage Message
        {
            get => _message;
            set
            {
                _message = value;
                RaisePropertyChanged(nameof(Message));
                // Bindings on FormatParams refresh whenever Message is set, because neither
                // FormatParams' own setter nor edits to its list raise a notification.
                RaisePropertyChanged(nameof(FormatParams));
            }
        }

        /// <summary>
        /// Starts as an empty list, so it is non-null unless null is assigned.
        /// </summary>
        public IList<object> FormatParams { get; set; } = new List<object>();

        private InfoMessageType _messageType;
        /// <summary>
        /// The type of infomation message.
        /// </summary>
        public InfoMessageType MessageType
        {
            get => _messageType;
            set
            {
                if(_messageType != value)
                {
                    _messageType = value;
                    RaisePropertyChanged(nameof(MessageType));
                }
            }
        }
    }
}
