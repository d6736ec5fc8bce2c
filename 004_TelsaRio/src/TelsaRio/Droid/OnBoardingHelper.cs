/*
 * Helpers for onboarding screens: one draws a row of step dots into an activity's layout, the
 * other builds scanner options that accept one barcode format and choose the largest camera
 * resolution.
 */
using Android.Widget;
using TelsaRio.Common;
using ZXing;
using ZXing.Mobile;

namespace TelsaRio.Droid
{
    public static class OnBoardingHelper
    {
        /// <summary>
        /// Appends numberofbluedot blue dots, then numberofgreydot grey step lines, to the
        /// activity's linearsteplines layout; it only adds views, so a second call on the same
        /// layout makes the row longer.
        /// </summary>
        public static void ShowStepline(Android.App.Activity activity, int numberofbluedot, int numberofgreydot = 0)
        {
            LinearLayout WifisignalLayout = activity.FindViewById<LinearLayout>(Resource.Id.linearsteplines);
            float densityinpixels = activity.Resources.DisplayMetrics.Density;
            // 26 dp converted to pixels, e.g. 52 px at density 2.0; the cast drops any fraction.
            int width = (int)(26 * densityinpixels);
            int height = (int)(26 * densityinpixels);
            for (int i = 0; i < numberofbluedot; i++)
            {
                ImageView dot = new ImageView(activity);
                dot.SetImageResource(Resource.Drawable.stepdotblue);
                dot.LayoutParameters = new LinearLayout.LayoutParams(width, height);
                WifisignalLayout.AddView(dot);
            }
            for (int i = 0; i < numberofgreydot; i++)
            {
                ImageView dot = new ImageView(activity);
                dot.SetImageResource(Resource.Drawable.stepline);
                dot.LayoutParameters = new LinearLayout.LayoutParams(width, height);
                WifisignalLayout.AddView(dot);
            }
        }

        /// <summary>
        /// Limits scanning to the one given format and returns null from the selector when the
        /// camera lists no resolutions.
        /// </summary>
        public static MobileBarcodeScanningOptions GetTheMobileBarcodeScanningOptions(BarcodeFormat barcodeformat)
        {
            return new MobileBarcodeScanningOptions() {
                PossibleFormats = new System.Collections.Generic.List<BarcodeFormat>() { barcodeformat },
                CameraResolutionSelector = (System.Collections.Generic.List<CameraResolution> list) => {
                    if (list == null || list.Count == 0)
                        return null;
                    else {
                        CameraResolution maxResolution = list[0];
                        for (int i = 0; i < list.Count; i++)
                        {
                            // Compares pixel areas, e.g. 1920x1080 (2,073,600) beats 1280x960
                            // (1,228,800); on a tie the earlier entry is kept.
                            if (list[i].Height * list[i].Width > maxResolution.Width * maxResolution.Height)
                                maxResolution = list[i];
                        }
                        System.Console.WriteLine("Best: " + maxResolution.Width.ToString() + ", " + maxResolution.Height.ToString());
                        return maxResolution;
                    }
                }
            };
        }
    }
}
