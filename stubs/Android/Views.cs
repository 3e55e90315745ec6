// Stand-in for the phone's native views (Android.Views, Android.Widget), built from the app's
// layout files, and for Java.Lang.Object and the resource-id manager.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose() { }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public int Id { get; set; }
        /// <summary>The name of the view's id in the layout file, and its tag there.</summary>
        public string IdName { get; set; }
        public string Kind { get; set; }
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public List<View> Children { get; } = new List<View>();

        public View Find(int id) => Id == id ? this : Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        public IEnumerable<View> Descendants() => new[] { this }.Concat(Children.SelectMany(c => c.Descendants()));

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }
    }

    public class ViewGroup : View { }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2 }

    public class MotionEvent
    {
        public MotionEventActions Action { get; set; }
        public float RawX { get; set; }
    }
}

namespace Android.Widget
{
    public class ImageView : Views.View { }
    public class TextView : Views.View { }
    public class RelativeLayout : Views.ViewGroup { }
}
