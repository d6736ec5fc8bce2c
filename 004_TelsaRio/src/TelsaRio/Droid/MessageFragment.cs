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
        /// Passed in through the constructor, so the fragment keeps no copy of it in saved state.
        /// </summary>
        private ISunsetMessage message;

        public MessageFragment(ISunsetMessage sunsetMessage)
        {
            message = sunsetMessage;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Any error while filling the view is swallowed; the result may be null, or a partly
        /// filled view. Shown is only reported if every step before it succeeded.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View rootView = null;
            try
            {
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
                if (string.IsNullOrEmpty(message.DismissButtonText))
                {
                    rootView.FindViewById(Resource.Id.message_dismiss_button).Visibility = ViewStates.Gone;
                }
                // Any image name other than this one gets the default picture; a null ImageName
                // throws here and ends up in the catch.
                if (message.ImageName.Equals("Phase2.png"))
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
                    // Links that start with http, in any letter case, open in a view intent;
                    // anything else goes to Util.LaunchApp as an app link.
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
                // Without link text, the button and its label are both hidden.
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

                message.Shown();

            }
            catch (Exception)
            {
            }
            return rootView;
        }
    }
}
