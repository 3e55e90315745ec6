// Stand-in for the phone's native text field (Android.Widget.EditText) with its compound
// drawables, touch listener and password masking (Android.Text.Method, Android.Graphics), and for
// the property animator (Android.Animation.ObjectAnimator) that runs on the UI thread.
using System;
using System.Reflection;
using System.Threading;
using PhoneStandIn;

namespace Android.Graphics
{
    public class Rect
    {
        public int Left, Top, Right, Bottom;
        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public int ResourceId { get; set; }
        public Rect Bounds { get; set; }
    }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod { }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }
}

namespace Android.Widget
{
    /// <summary>The native text field behind an Entry: full screen width, icons 48 px wide.</summary>
    public class EditText : TextView
    {
        const int IconSize = 48;
        readonly Graphics.Drawables.Drawable[] drawables = new Graphics.Drawables.Drawable[4];
        Views.View.IOnTouchListener touchListener;

        public int Left => 0;
        public int Right => PhoneStandIn.Phone.Current.WidthPixels;
        public Text.Method.ITransformationMethod TransformationMethod { get; set; }

        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom)
        {
            var ids = new[] { start, top, end, bottom };
            for (var i = 0; i < 4; i++)
                drawables[i] = ids[i] == 0 ? null : new Graphics.Drawables.Drawable { ResourceId = ids[i], Bounds = new Graphics.Rect(0, 0, IconSize, IconSize) };
        }

        public Graphics.Drawables.Drawable[] GetCompoundDrawables() => (Graphics.Drawables.Drawable[])drawables.Clone();

        public void SetOnTouchListener(Views.View.IOnTouchListener listener) => touchListener = listener;

        /// <summary>A finger lifted at the given screen x; the listener decides what it means.</summary>
        public bool Touch(float rawX) =>
            touchListener?.OnTouch(this, new Views.MotionEvent { Action = Views.MotionEventActions.Up, RawX = rawX }) ?? false;

        /// <summary>The resource id of the icon at the field's right edge, if any.</summary>
        public int EndIcon => drawables[2]?.ResourceId ?? 0;
    }
}

namespace Android.Animation
{
    public class ValueAnimator : Java.Lang.Object { }

    /// <summary>Animates a float property of a native view on the UI thread.</summary>
    public class ObjectAnimator : ValueAnimator
    {
        object target;
        PropertyInfo property;
        float[] values;
        long duration = 300;

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
        {
            var name = char.ToUpperInvariant(propertyName[0]) + propertyName.Substring(1);
            return new ObjectAnimator { target = target, property = target.GetType().GetProperty(name), values = values };
        }

        public ObjectAnimator SetDuration(long duration)
        {
            this.duration = duration;
            return this;
        }

        public void Start()
        {
            var looper = Phone.Current.Looper;
            var from = values.Length > 1 ? values[0] : (float)property.GetValue(target);
            var to = values[values.Length - 1];
            var started = DateTime.UtcNow;
            Interlocked.Increment(ref looper.Ticks);
            Timer timer = null;
            timer = new Timer(_ => looper.Post(() =>
            {
                if (timer == null) return;
                var fraction = Math.Min(1.0, (DateTime.UtcNow - started).TotalMilliseconds / duration);
                property.SetValue(target, (float)(from + (to - from) * fraction));
                if (fraction < 1) return;
                timer.Dispose();
                timer = null;
                Interlocked.Decrement(ref looper.Ticks);
            }), null, 0, 16);
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View> { }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    /// <summary>A short message the phone shows at the bottom of the screen.</summary>
    public class Toast : Java.Lang.Object
    {
        string text;

        public static Toast MakeText(Content.Context context, string text, ToastLength duration) => new Toast { text = text };

        public void Show()
        {
            lock (Phone.Current.Toasts) Phone.Current.Toasts.Add(text);
        }
    }
}
