/*
 * An Android renderer for a LongPress element. It feeds the native view's touch and generic-motion
 * events into a GestureDetector, whose listener raises the element's long-press event. Element
 * changes rebuild the listener and detector, and disposal unhooks the events and releases the
 * detector. A non-null element must be set before events arrive, because the handlers use the
 * detector directly.
 */
using System;
using Android.Content;
using Android.Views;
using Xamarin.Forms.Platform.Android;

namespace Savings.Droid.Renderers
{
    [Obsolete]
    public class LongPressRenderer : ViewRenderer<LongPress, LongPressRenderer>
    {
        LongPressListener _listener;
        GestureDetector _detector;

        public LongPressListener Listener { get { return _listener; } }

        public GestureDetector Detector { get { return _detector; } }

        protected override void OnElementChanged(ElementChangedEventArgs<LongPress> e)
        {
            base.OnElementChanged(e);

            // Hook events only on first attachment, so handlers are not subscribed twice; the
            // listener and detector are built for each new element, so a reused renderer raises
            // the event on the element it now shows.
            if (e.OldElement == null)
            {
                GenericMotion += HandleGenericMotion;
                Touch += HandleTouch;
            }
            if (e.NewElement != null)
            {
                // Disposes the previous element's detector before replacing it, so a renderer
                // reused for a new element holds only one native detector.
                _detector?.Dispose();
                _listener = new LongPressListener(Element);
                _detector = new GestureDetector(_listener);
            }
        }

        /// <summary>
        /// Unsubscribes first so no later touch reaches the released detector; this runs whatever
        /// the value of disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            GenericMotion -= HandleGenericMotion;
            Touch -= HandleTouch;

            _listener = null;
            _detector?.Dispose();
            _detector = null;

            base.Dispose(disposing);
        }

        void HandleTouch(object sender, TouchEventArgs e)
        {
            _detector.OnTouchEvent(e.Event);
        }

        void HandleGenericMotion(object sender, GenericMotionEventArgs e)
        {
            _detector.OnTouchEvent(e.Event);
        }
    }

    /// <summary>
    /// Holds one LongPress element for its whole lifetime, so a new element needs a new listener,
    /// which OnElementChanged supplies.
    /// </summary>
    public class LongPressListener : GestureDetector.SimpleOnGestureListener
    {
        readonly LongPress _target;

        public LongPressListener(LongPress s)
        {
            _target = s;
        }

        public override void OnLongPress(MotionEvent e)
        {
            _target.RaiseLongPressEvent();
            base.OnLongPress(e);
        }
    }
}
