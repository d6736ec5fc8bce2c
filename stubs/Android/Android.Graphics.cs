// Stand-in of Android.Graphics and Android.Animation: only the members the app calls. Nothing is
// drawn or animated; a Bitmap knows its size (a PNG's is read from its header).
using System;
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int argb;

        public Color(int argb) { this.argb = argb; }

        public int ToArgb() => argb;

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Gray => new Color(unchecked((int)0xFF808080));
        public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Green => new Color(unchecked((int)0xFF008000));
        public static Color Gold => new Color(unchecked((int)0xFFFFD700));

        public static Color ParseColor(string colorString)
        {
            // Unlike Android, which wants a leading '#' and six or eight digits or a colour name,
            // this drops any '#' and takes any hex length: "#FFF" gives 0xFF000FFF here where
            // Android throws, and a colour name fails in Convert.
            var hex = colorString.TrimStart('#');
            var value = Convert.ToUInt32(hex, 16);
            if (hex.Length <= 6)
            {
                value |= 0xFF000000;
            }
            return new Color(unchecked((int)value));
        }

        public override string ToString() => "#" + ((uint)argb).ToString("X8");
    }

    public enum Format { Unknown = 0 }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2 }

    public class Typeface : Java.Lang.Object
    {
        public bool IsBold { get; private set; }
        public bool IsItalic { get; private set; }

        /// <summary>
        /// The asset is not read and the path is ignored, so a missing font still gives a plain
        /// typeface here, where Android throws.
        /// </summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface();
    }

    public class Bitmap : Java.Lang.Object
    {
        public Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);
        /// <summary>
        /// The matrix is ignored and the result is width by height, while Android sizes it by the
        /// matrix, so a 90-degree rotation swaps the two there.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter) => new Bitmap(width, height);
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight);

        /// <summary>
        /// Writes nothing to the stream yet reports success.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream) => true;
        public void Recycle() { }

        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new Config();
            public static readonly Config Rgb565 = new Config();
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Png = new CompressFormat();
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Drawables are ids only, so each decodes to a bitmap of one plain size.</summary>
        public static Bitmap DecodeResource(Resources res, int id) => new Bitmap(64, 64);

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

        /// <summary>Reads the size from a PNG's header; anything else is not an image.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            if (length < 24 || data[offset + 1] != 'P' || data[offset + 2] != 'N' || data[offset + 3] != 'G')
            {
                return null;
            }
            int width = BigEndian(data, offset + 16), height = BigEndian(data, offset + 20);
            if (opts != null)
            {
                opts.OutWidth = width;
                opts.OutHeight = height;
                if (opts.InJustDecodeBounds)
                {
                    return null;
                }
                // The sample is used as given: 3 makes a 300-wide PNG 100 wide here, while Android
                // rounds the sample down to a power of two and gives 150.
                var sample = Math.Max(1, opts.InSampleSize);
                width /= sample;
                height /= sample;
            }
            return new Bitmap(width, height);
        }

        private static int BigEndian(byte[] data, int offset) => (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap)
        {
            Width = bitmap.Width;
            Height = bitmap.Height;
        }

        public int Width { get; }
        public int Height { get; }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }
        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint) { }
        public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
        public void DrawPath(Path path, Paint paint) { }
        public void DrawRect(float left, float top, float right, float bottom, Paint paint) { }
        public int Save() => 1;
        public void Restore() { }
        public void Scale(float sx, float sy) { }
        public void Scale(float sx, float sy, float px, float py) { }
        public void Translate(float dx, float dy) { }
    }

    public class Matrix : Java.Lang.Object
    {
        public bool PostRotate(float degrees) => true;
        public bool PostRotate(float degrees, float px, float py) => true;
        public bool PostScale(float sx, float sy) => true;
        public bool PostTranslate(float dx, float dy) => true;
    }

    public class Paint : Java.Lang.Object
    {
        public int Alpha { get; set; }
        public bool AntiAlias { get; set; }
        public Color Color { get; set; }
        public float StrokeWidth { get; set; }

        public void SetStyle(Style style) { }

        public sealed class Style : Java.Lang.Object
        {
            public static readonly Style Fill = new Style();
            public static readonly Style Stroke = new Style();
            public static readonly Style FillAndStroke = new Style();
        }
    }

    public class Path : Java.Lang.Object
    {
        public void MoveTo(float x, float y) { }
        public void LineTo(float x, float y) { }
        public void Close() { }
        public void SetFillType(FillType ft) { }

        public sealed class FillType : Java.Lang.Object
        {
            public static readonly FillType EvenOdd = new FillType();
        }
    }

    public class RectF : Java.Lang.Object
    {
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { }
    }
}

namespace Android.Animation
{
    public enum ValueAnimatorRepeatMode { Restart = 1, Reverse = 2 }

    public class Animator : Java.Lang.Object
    {
        public virtual void Start() { }
        public virtual void Cancel() { }
    }

    public class ValueAnimator : Animator
    {
        public const int Infinite = -1;
        public int RepeatCount { get; set; }
        public ValueAnimatorRepeatMode RepeatMode { get; set; }
    }

    public class ObjectAnimator : ValueAnimator
    {
        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) => new ObjectAnimator();
        public ObjectAnimator SetDuration(long duration) => this;
    }
}
