/*
 * Holds one shared list of messages and notifies listeners when a message is removed from it.
 * Instance creates the handler lazily on first access and returns that same object afterwards.
 * Callers that add to Messages directly raise no PropertyChanged; only RemoveMessage does.
 */
using TelsaRio.Common.Common;
using TelsaRio.Common.Services.Delta.Messages;
using System.Collections.Generic;
using System.ComponentModel;

namespace TelsaRio.Common.Messages
{
    public class MessagesHandler : INotifyPropertyChanged
    {
        private static MessagesHandler instance { get; set; }

        public static MessagesHandler Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MessagesHandler();
                }
                return instance;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public List<IMessage> Messages { get; set; } = new List<IMessage>();

        private MessagesHandler()
        {
            // Reads App.IsDeveloper and discards the value.
            _ = App.IsDeveloper;
        }

        public void RemoveMessage(IMessage message)
        {
            // List.Remove returns false when the message is not in the list, so no event is raised
            // for a missing or duplicate removal.
            if (Messages.Remove(message))
            {
                NotifyPropertyChanged(nameof(Messages));
            }
        }
    
        protected void NotifyPropertyChanged(string propertyName)
        {
            // Listeners get the property name "Messages", not the removed item, and must re-read
            // the list themselves.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
