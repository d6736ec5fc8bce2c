/*
 * Defines messages that are shown a limited number of times: Show decides whether a message may
 * appear, and Shown records each display.
 */
using System;
using System.Collections.Generic;

namespace TelsaRio.Common.Services.Delta.Messages
{
    public class BasicMessage : Message, IBasicMessage
    {

    }

    public abstract class Message : IMessage
    {

        public string Title { get; set; }

        public string Body { get; set; }

        public DateTime Published { get; set; } = DateTime.Now;

        public Dictionary<string, string> Tags { get; set; } = new Dictionary<string, string>();

        public int ShowCounter { get; set; } = 1;

        DateTime? LastShown { get; set; }

        /// <summary>
        /// True while ShowCounter is positive and the message has never been shown, has no
        /// MinTimeSpan, or was last shown more than MinTimeSpan ago. With the default counter of 1,
        /// a message shows once.
        /// </summary>
        public bool Show
        {
            get
            {
                if (ShowCounter > 0)
                {
                    if (LastShown != null)
                    {
                        if (MinTimeSpan != null)
                            return DateTime.Now - LastShown.Value > MinTimeSpan.Value;
                    }
                    return true;
                }
                return false;
            }
        }

        TimeSpan? MinTimeSpan { get; set; }

        /// <summary>
        /// Records the local time and uses up one show; the counter never goes below zero.
        /// </summary>
        public virtual void Shown()
        {
            LastShown = DateTime.Now;
            if (ShowCounter > 0)
                --ShowCounter;
        }
    }
}
