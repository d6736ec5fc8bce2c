/*
 * Extension helpers over the single MessagesHandler instance: deleting a message through it,
 * testing whether a sunset message has a dismiss text, and filtering its Messages list by type and
 * by the Show flag into new lists.
 */
using TelsaRio.Common.Services.Delta.Messages;
using System.Collections.Generic;
using System.Linq;

namespace TelsaRio.Common.Messages
{
    public static class MessagesExtensions
    {
        public static void Delete(this IMessage message)
        {
            MessagesHandler.Instance.RemoveMessage(message);
        }

        /// <summary>
        /// True when DismissButtonText is null or empty, so a sunset message with no dismiss text
        /// returns true.
        /// </summary>
        public static bool CyanidCapsule(this ISunsetMessage message)
        {
            return string.IsNullOrEmpty(message.DismissButtonText);
        }

        public static List<T> MessagesOfType<T>(this MessagesHandler handler) where T : IMessage
        {
            // Each call builds a new list, so changing the result does not change
            // handler.Messages.
            return handler.Messages
                .Where(m => m is T)
                .Select(m => (T)m)
                .ToList();
        }

        public static List<IMessage> ToShow(this MessagesHandler handler)
        {
            return handler.Messages
                .Where(m => m.Show)
                .ToList();
        }

        public static List<T> ToShow<T>(this MessagesHandler handler) where T : IMessage
        {
            return handler.Messages
                .Where(m => m.Show && m is T)
                .Select(m_ => (T)m_)
                .ToList();
        }
    }
}
