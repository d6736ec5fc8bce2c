using System;
namespace TelsaRio.Common.Services.Delta.Messages
{
    // A simple message
    public interface IMessage
    {
        /// <summary>
        /// Fields that every in-app message shows.
        /// </summary>
        DateTime Published { get; }
        bool Show { get; }
        String Title { get; }
        String Body { get; }

        // The user has shown (viewed) the Message
        void Shown();
    }
}
