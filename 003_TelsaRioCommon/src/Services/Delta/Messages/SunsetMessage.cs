/*
 * Describes an end-of-life notice with an image, buttons and store links chosen by platform and
 * brand; in retirement mode the notice is not used up when shown.
 */
using TelsaRio.Common.Common;
using TelsaRio.Common.Services.Delta;

namespace TelsaRio.Common.Services.Delta.Messages
{
    public class SunsetMessage : Message, ISunsetMessage
    {
        public string ImageName { get; set; }

        public string DismissButtonText { get; set; }

        public string LinkButtonText { get; set; }

        public string AndroidSytavioLink { get; set; }

        public string AndroidLANNERELLink { get; set; }

        public string iOSSytavioLink { get; set; }

        public string iOSAEGLink { get; set; }

        /// <summary>
        /// Android is checked first; any other platform gets an iOS link, chosen by IsLANNEREL.
        /// </summary>
        public string Link
        {
            get
            {
                if (App.Platform == Bratazo.Common.Api.DevicePlatform.Android && App.IsLANNEREL)
                {
                    return AndroidLANNERELLink;
                }
                if (App.Platform == Bratazo.Common.Api.DevicePlatform.Android)
                {
                    return AndroidSytavioLink;
                }
                if (App.IsLANNEREL)
                {
                    return iOSAEGLink;
                }
                return iOSSytavioLink;
            }
        }

        /// <summary>
        /// True when the notice has no dismiss button and the app is retired.
        /// </summary>
        public bool Retirement => string.IsNullOrEmpty(DismissButtonText) && App.IsRetired;

        /// <summary>
        /// The condition is the negation of Retirement, so a retirement notice never calls
        /// base.Shown and keeps its ShowCounter and LastShown unchanged.
        /// </summary>
        public override void Shown()
        {
            if (!string.IsNullOrEmpty(DismissButtonText) || !App.IsRetired)
            {
                base.Shown();
            }
        }
    }
}
