namespace TelsaRio.Droid
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Android.Support.V4.App;
    using Android.Support.V7.App;
    using Common.Common;
    using Common.Functionallity;
    using Common.Messages;
    using Common.Services.Delta.Messages;

    /// <summary>
    /// An adapter class for the inbox.
    /// </summary>
    public class MessageAdapter : FragmentStatePagerAdapter
    {
        /// <summary>
        /// Field holding a reference to the containing activity.
        /// </summary>
        private readonly AppCompatActivity context;

        /// <summary>
        /// Field holding the visible messages for the current model as the data source for the view pager.
        /// </summary>
        private readonly List<ISunsetMessage> messages;

        /// <summary>
        /// The pager's messages, from which a recreated page takes its message again.
        /// </summary>
        public List<ISunsetMessage> Messages => this.messages;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageAdapter"/> class.
        /// </summary>
        /// <param name="context">Context holding the message adapter.</param>
        /// <param name="fm">Reference to the fragment manager.</param>
        /// <param name="useCustomMessage">Indicate whether there's a custom message.</param>
        public MessageAdapter(AppCompatActivity context, FragmentManager fm, bool useCustomMessage = false)
            : base(fm)
        {
            // Stays null unless a custom message was requested and SharedState holds one, so the
            // message handler supplies the list instead.
            List<ISunsetMessage> customMsgs = null;

            if (useCustomMessage && SharedState.CustomMessage != null)
            {
                customMsgs = new List<ISunsetMessage>();
                customMsgs.Add(SharedState.CustomMessage);
            }

            // Order of precedence: the custom message alone, then every sunset message for
            // developer accounts, otherwise only the messages marked to be shown.
            this.messages = customMsgs != null && customMsgs.Any() ? customMsgs :
                SharedDataManager.Instance.Data.IsDeveloper ? MessagesHandler.Instance.MessagesOfType<ISunsetMessage>() :
                    MessagesHandler.Instance.ToShow<ISunsetMessage>();

            this.context = context;
        }

        /// <inheritdoc/>
        public override int GetItemPosition(Java.Lang.Object @object)
        {
            // PositionNone makes the pager drop every page on NotifyDataSetChanged and rebuild it
            // from the list, rather than reuse a page that may be stale.
            return PositionNone;
        }

        /// <inheritdoc/>
        public override Fragment GetItem(int position)
        {
            try
            {
                return new MessageFragment(this.messages[position], position);
            }
            catch (Exception ex)
            {
                // Any failure, such as a position outside the list, yields no fragment. The
                // exception is reported only for developer accounts.
                if (SharedDataManager.Instance.Data.IsDeveloper)
                {
                    PlatformSpecific.Instance.RayGunClientSendInBackground(ex, new List<string> { "MessageAdapter" });
                }

                return null;
            }
        }

        /// <inheritdoc/>
        public override int Count
        {
            get
            {
                return this.messages.Count;
            }
        }
    }
}
