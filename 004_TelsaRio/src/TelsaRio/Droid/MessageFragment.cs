/*
 * Builds one message page with a title, body, picture, link button and dismiss button, and hides
 * each part whose text is empty. The message comes from the constructor or, after the system
 * recreates the fragment, from MessageActivity's adapter list at the saved "position", so that
 * list must still hold it at that index. The link button opens a browser or another app, and
 * dismiss closes through MessageActivity.CloseWindow.
 */
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using System;
using Android.Content;
using Android.Net;
using TelsaRio.Common.Services.Delta.Messages;

namespace TelsaRio.Droid
{
    /**
     *  Instances of this class are fragments representing a single
     *  object in our collection.
     */
    public class MessageFragment : Android.Support.V4.App.Fragment
    {

        /// <summary>
        /// Passed in through the constructor. The system recreates the fragment without it, so its
        /// page is kept in the arguments and the message is taken again from the pager's list.
        /// </summary>
        private ISunsetMessage message;

        /// <summary>
        /// The system needs this constructor to recreate the fragment. The message stays null and
        /// is looked up again in OnCreateView.
        /// </summary>
        public MessageFragment()
        {
        }

        /// <summary>
        /// The position is stored in Arguments because the system saves Arguments and restores them
        /// with the fragment, unlike the message field.
        /// </summary>
        public MessageFragment(ISunsetMessage sunsetMessage, int position)
        {
            message = sunsetMessage;
            Arguments = new Bundle();
            Arguments.PutInt("position", position);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Any error while filling the view is logged; the result may be null, or a partly filled
        /// view. Shown is only reported if every step before it succeeded.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View rootView = null;
            try
            {
                if (message == null)
                {
                    // Only reached after recreation. The activity must be a MessageActivity whose
                    // adapter holds the message at this position, or the lookup throws and is
                    // caught below.
                    message = ((MessageActivity)Activity).mAdapter.Messages[Arguments.GetInt("position")];
                }
                rootView = LayoutInflater.From(Activity).Inflate(Resource.Layout.message_fragment, container, false);
                rootView.FindViewById<TextView>(Resource.Id.message_title).Text = message.Title;
                rootView.FindViewById<TextView>(Resource.Id.textViewMessage).Text = message.Body;
                rootView.FindViewById<TextView>(Resource.Id.message_link_button_text).Text = message.LinkButtonText;
                if (string.IsNullOrEmpty(message.Title))
                {
                    rootView.FindViewById(Resource.Id.message_title).Visibility = ViewStates.Gone;
                }
                if (string.IsNullOrEmpty(message.Body))
                {
                    rootView.FindViewById(Resource.Id.textViewMessage).Visibility = ViewStates.Gone;
                }
                // The dismiss button is hidden when it has no text; its text is set further down.
                if (string.IsNullOrEmpty(message.DismissButtonText))
                {
                    rootView.FindViewById(Resource.Id.message_dismiss_button).Visibility = ViewStates.Gone;
                }
                // Any image name other than this one, or none, gets the default picture.
                if ("Phase2.png".Equals(message.ImageName))
                {
                    rootView.FindViewById<ImageView>(Resource.Id.dlg_popup_image).SetImageResource(Resource.Drawable.Lostink);
                }
                else
                {
                    rootView.FindViewById<ImageView>(Resource.Id.dlg_popup_image).SetImageResource(Resource.Drawable.Remote);
                }

                rootView.FindViewById(Resource.Id.message_link_button).Click += (sender, e) =>
                {
                    string link = message.Link;
                    if (link.ToLower().StartsWith("http"))
                    {
                        Intent i = new Intent(Intent.ActionView, Android.Net.Uri.Parse(link));
                        i.SetFlags(ActivityFlags.NewTask);
                        StartActivity(i);
                    }
                    else
                    {
                        Util.LaunchApp(Activity, link);
                    }

                };
                rootView.FindViewById<TextView>(Resource.Id.message_dismiss_button).Text = message.DismissButtonText;
                rootView.FindViewById(Resource.Id.message_dismiss_button).Click += (sender, e) =>
                {
                    ((MessageActivity)Activity).CloseWindow();
                };
                // The link button and its label are hidden or shown together, depending on the
                // label text.
                if (string.IsNullOrEmpty(message.LinkButtonText))
                {
                    rootView.FindViewById<TextView>(Resource.Id.message_link_button_text).Visibility = ViewStates.Gone;
                    rootView.FindViewById<View>(Resource.Id.message_link_button).Visibility = ViewStates.Gone;
                }
                else
                {
                    rootView.FindViewById<TextView>(Resource.Id.message_link_button_text).Visibility = ViewStates.Visible;
                    rootView.FindViewById<View>(Resource.Id.message_link_button).Visibility = ViewStates.Visible;
                }

                // Reached only when every step above succeeded; an exception anywhere earlier
                // skips it.
                message.Shown();

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return rootView;
        }
    }
}
