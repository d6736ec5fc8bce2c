/*
 * Provides the row model for the connect-to-robot list and a static set of dialog helpers for
 * Android screens. Every alert overload turns its input into a title and body string and ends in
 * the string-based Show, which builds a single-button, non-cancelable AlertDialog. Cloud message
 * values become text by looking up string resource fields named after the value through
 * reflection, with fallback text when no field matches. Loading helpers open an indeterminate
 * ProgressDialog, and DismissDialog lets a using block close it, which ShowLoading<T> relies on to
 * keep the spinner up while a task is awaited.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using static TelsaRio.Common.Common.Model.Cloud;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.RobotCommunications;
using TelsaRio.Common.Services;
using Resource = TelsaRio.Droid.Resource;
using System;
using System.Threading.Tasks;
using System.Net.NetworkInformation;

namespace TelsaRio.Droid
{
    /// <summary>
    /// One row of the connect-to-robot list: Type marks it either as a robot row, which carries its
    /// ssid and three flags, or as the add-new-robot entry.
    /// </summary>
    public class ConnectToRobotTableItem
    {
        public enum EType
        {
            Robot, AddNewRobot
        }

        public EType Type { get; set; }
        public string ssid { get; set; }
        public bool cloudEnabled { get; set; }
        public bool wifiEnabled { get; set; }
        public bool setupEnabled { get; set; }
    }

    public static class AlertMessage
    {
        public static void ShowMessage(Context activity, string message, Action onPositiveButton = null)
        {
            // Keys are built by appending a suffix to the message key, so "Pairing" reads
            // "PairingTitle" and "PairingBody".
            string title = AndroidLanguageHelper.GetString(activity, message + "Title");
            string body = AndroidLanguageHelper.GetString(activity, message + "Body");
            Show(activity, title, body, onPositiveButton);
        }
        public static void Show(Context activity)
        {
            Show(activity, CloudConnection.LatestMessage);
        }

        public static void Show(Context activity, GMessage message, Action onPositiveButton = null)
        {
            string title, body;
            GetMessageTexts(activity, message, out title, out body);
            Show(activity, title, body, onPositiveButton);
        }
        public static void Show(Context activity, int title, int body, Action onPositiveButton = null)
        {
            Show(activity, activity.GetString(title), activity.GetString(body), onPositiveButton);
        }

        public static void Show(Context activity, string title, string body, Action onPositiveButton = null)
        {
            var builder = new AlertDialog.Builder(activity);
            builder.SetTitle(title);
            builder.SetMessage(body);
            // The OK handler disposes the builder and then runs the optional callback; with a null
            // callback, OK only closes the dialog.
            builder.SetPositiveButton(activity.Resources.GetString(Resource.String.okButtonText), (s, e) =>
            {
                builder.Dispose();
                onPositiveButton?.Invoke();
            });
            // Because the dialog is not cancelable, back or an outside tap cannot close it, so the
            // callback runs only through OK.
            builder.SetCancelable(false);
            builder.Show();
        }


        public static void GetMessageTexts(Context activity, GMessage message, out string title, out string body)
        {
            try
            {
                // For a message value X, the fields read are GMessage_X_Title and GMessage_X_Body;
                // if either is missing, GetField returns null and the call on it throws, so the
                // catch supplies the fallback text.
                title = activity.Resources.GetString((int)typeof(Resource.String).GetField("GMessage_" + message.ToString() + "_Title").GetRawConstantValue());
                body = activity.Resources.GetString((int)typeof(Resource.String).GetField("GMessage_" + message.ToString() + "_Body").GetRawConstantValue());

            }
            catch
            {
                title = "Parsing error";
                body = "Could not parse: " + message.ToString();
            }
        }

        /// <summary>
        /// Returns the string resource id rather than the text for the latest cloud message, or the
        /// undefined string id when the lookup fails.
        /// </summary>
        public static int LatestMessageTitle
        {
            get
            {
                try
                {
                    return (int)typeof(Resource.String).GetField("GMessage_" + CloudConnection.LatestMessage.ToString() + "_Title").GetRawConstantValue();

                }
                catch
                {
                    return Resource.String.undefined;
                }
            }
        }

        public static int LatestMessageBody
        {
            get
            {
                try
                {
                    return (int)typeof(Resource.String).GetField("GMessage_" + CloudConnection.LatestMessage.ToString() + "_Body").GetRawConstantValue();

                }
                catch
                {
                    return Resource.String.undefined;
                }
            }
        }

        public static ProgressDialog ShowLoading(Context activity)
        {
            return ProgressDialog.Show(activity, "", activity.GetString(Resource.String.Dialog_Please_Wait), true);
        }

        public static ProgressDialog ShowLoading(Context activity, string message)
        {
            return ProgressDialog.Show(activity, "", message, true);
        }


        /// <summary>
        /// Dispose dismisses the wrapped dialog and writes any exception to the console, so leaving
        /// a using block never throws from here.
        /// </summary>
        public class DismissDialog : IDisposable
        {
            readonly ProgressDialog progressDialog;

            public DismissDialog(ProgressDialog progressDialog)
            {
                this.progressDialog = progressDialog;
            }


            public void Dispose()
            {
                try
                {
                    progressDialog.Dismiss();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public static DismissDialog ShowLoadingDisposable(this Context activity)
        {
            var progressDialog = ProgressDialog.Show(activity, "", activity.GetString(Resource.String.Dialog_Please_Wait), true);
            // Unlike ShowLoading, this dialog can be cancelled by the user.
            progressDialog.SetCancelable(true);

            return new DismissDialog(progressDialog);
        }

        /// <summary>
        /// The task is already running when it is passed in; the dialog stays up until the task
        /// completes or faults, and the using block dismisses it either way before the result or
        /// exception reaches the caller.
        /// </summary>
        public static async Task<T> ShowLoading<T>(Context context, Task<T> task)
        {
            using (ShowLoadingDisposable(context))
            {
                return await task;
            }
        }

        /// <summary>
        /// Takes the variable by ref so it is set to null after dismissing, which makes a second
        /// call do nothing.
        /// </summary>
        public static void Dismiss(ref ProgressDialog progressDialog)
        {
            if (progressDialog != null)
            {
                progressDialog.Dismiss();
                progressDialog = null;
            }
        }

        public static void ShowError(this Context activity, Exception e, Action onPositiveButton = null)
        {
            string title, body;
            // The exception is mapped to user-facing title and body text, which is then shown in
            // the standard alert.
            TelsaRio.Common.Common.Language.ExceptionToUserMessage(e, out title, out body);
            AlertMessage.Show(activity, title, body, onPositiveButton);
        }
    }
}
