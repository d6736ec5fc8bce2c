// Stand-in of Android.Util and Android.Text: only the members the app calls.
using System;
using Android.Content;

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// A new DisplayMetrics here starts with fixed screen values, unlike Android, where every
        /// field is zero until a display fills it.
        /// </summary>
        public float Density { get; set; } = 2.625f;
        public int DensityDpi { get; set; } = 420;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            Console.WriteLine(tag + ": " + msg);
            return 0;
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 0x1,
        TextVariationUri = 0x10,
        TextVariationPassword = 0x80,
        TextVariationVisiblePassword = 0x90,
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public string Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
    }

    public static class Html
    {
        /// <summary>The text with its tags removed and breaks turned into new lines.</summary>
        public static ISpanned FromHtml(string source)
        {
            // Strips tags and decodes entities, keeping no spans; Android turns tags such as bold
            // or links into styled spans.
            var text = System.Text.RegularExpressions.Regex.Replace(source ?? "", "<br\\s*/?>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return new Spanned(System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(text, "<[^>]+>", "")));
        }

        private sealed class Spanned : Java.Lang.Object, ISpanned
        {
            private readonly string text;
            public Spanned(string text) { this.text = text; }
            public override string ToString() => text;
        }
    }
}

namespace Android.Text.Format
{
    public static class DateFormat
    {
        public static bool Is24HourFormat(Context context) => !System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("t");
    }
}

namespace Android.Text.Style
{
    public abstract class ClickableSpan : Java.Lang.Object
    {
        public abstract void OnClick(Android.Views.View widget);
    }
}
