/*
 * Lazily created singleton that relays app lifecycle changes: callers invoke WillEnterForeground
 * or DidEnterBackground, and each raises the matching event with EventArgs.Empty, doing nothing
 * when no handler is attached.
 */
using System;

namespace TelsaRio.Common.Common
{
    public class AppEvents
    {
        private static AppEvents instance;

        public static AppEvents Instance
        {
            get
            {
                if (instance == null)
                    instance = new AppEvents();

                return instance;
            }
        }

        /// <summary>
        /// Protected rather than private, so subclasses can be made while other code goes through
        /// Instance.
        /// </summary>
        protected AppEvents()
        {
        }

        public event EventHandler<EventArgs> OnWillEnterForeground;

        public event EventHandler<EventArgs> OnDidEnterBackground;

        public void WillEnterForeground()
        {
            OnWillEnterForeground?.Invoke(this, EventArgs.Empty);
        }

        public void DidEnterBackground()
        {
            OnDidEnterBackground?.Invoke(this, EventArgs.Empty);
        }

    }
}
