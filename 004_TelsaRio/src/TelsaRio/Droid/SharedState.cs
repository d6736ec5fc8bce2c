/*
 * Static state shared between screens. ShowMessages is recomputed on each read from
 * MessagesHandler: it counts every sunset message for developer accounts, and only the ones due to
 * be shown for everyone else.
 */
using System;
using Android.Content;
using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Messages;
using TelsaRio.Common.Services.Delta.Messages;

namespace TelsaRio.Droid
{
    public static class SharedState
    {
        public static ISunsetMessage CustomMessage { get; set; }
        
        public static bool FromOnBoarding
        {
            get => fromOnBoarding;
            set => fromOnBoarding = value;
        }

        public static bool ShowMessages
        {
            get
            {
                return (SharedDataManager.Instance.Data.IsDeveloper
                    ? MessagesHandler.Instance.MessagesOfType<ISunsetMessage>().Count
                    : MessagesHandler.Instance.ToShow<ISunsetMessage>().Count) > 0;
            }
        }
        
        /// <summary>
        /// Backing field for FromOnBoarding; false until something sets it.
        /// </summary>
        private static bool fromOnBoarding;
    }
}
