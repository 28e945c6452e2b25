/*
 * Android renderer for the main Forms page. It passes touches through a GestureDetector and
 * forwards flings to MainPage.GestureMovement, with the touch points converted from pixels to
 * layout units. OnTouchEvent and DispatchTouchEvent both ask the detector first, and an event is
 * consumed when the page reports the fling as handled. All three constructors wire up the same
 * listener and detector.
 */
using Android.Runtime;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

using Android.Widget;
using Android.Content;

using System;

using Gem2Go.views;

namespace Gem2Go.Shared
{
    public class MainPageRenderer : PageRenderer
    {
        /// <summary>
        /// Turns the fling callback into an event that carries the start and end points. With no
        /// subscriber, it returns the base result.
        /// </summary>
        protected class GridGestureListener : Android.Views.GestureDetector.SimpleOnGestureListener
        {
            public delegate bool GridFlingEvent(Point firstTouch, Point currentTouch, float velocityX, float velocityY);
            public event GridFlingEvent OnGridFling;

            public override bool OnFling(Android.Views.MotionEvent e1, Android.Views.MotionEvent e2, float velocityX, float velocityY)
            {
                if (OnGridFling != null)
                {
                    // e1 is the down event where the gesture started; e2 is the current move
                    // event.
                    return OnGridFling(new Point((double)e1.GetX(),(double)e1.GetY()), new Point((double)e2.GetX(), (double)e2.GetY()), velocityX, velocityY);
                }

                return base.OnFling(e1, e2, velocityX, velocityY);
            }
        }

        private readonly GridGestureListener _listener;
        private readonly Android.Views.GestureDetector _detector;

        public MainPageRenderer(Context context)
            : base(context)
        {
            _listener = new GridGestureListener();
            _detector = new Android.Views.GestureDetector(context, _listener);
            _listener.OnGridFling += _listener_OnMyFling;
        }

        /// <summary>
        /// The handle-based constructors receive no Context, so the detector is built on
        /// Forms.Context.
        /// </summary>
        [Obsolete]
        public MainPageRenderer(IntPtr handle, JniHandleOwnership transfer)
        {
            _listener = new GridGestureListener();
            _detector = new Android.Views.GestureDetector(Forms.Context, _listener);
            _listener.OnGridFling += _listener_OnMyFling;
    }

        [Obsolete]
        public MainPageRenderer(IntPtr handle, JniHandleOwnership transfer, System.Type targetType)
        {
            _listener = new GridGestureListener();
            _detector = new Android.Views.GestureDetector(Forms.Context, _listener);
            _listener.OnGridFling += _listener_OnMyFling;
        }

        /// <summary>
        /// Element must be a MainPage, or the cast throws. Points are divided by the display
        /// density: at density 3, a touch at x 300 px becomes 100. The velocities are passed on
        /// unchanged, in pixels per second.
        /// </summary>
        private bool _listener_OnMyFling(Point firstTouch, Point currentTouch, float velocityX, float velocityY)
        {
            return ((MainPage)Element).GestureMovement(new Point(firstTouch.X / LayoutSettings.appDisplayDensity, firstTouch.Y / LayoutSettings.appDisplayDensity), new Point(currentTouch.X / LayoutSettings.appDisplayDensity, currentTouch.Y / LayoutSettings.appDisplayDensity), velocityX, velocityY);
        }

        public override bool OnTouchEvent(Android.Views.MotionEvent e)
        {
            bool pReturn = false;

            if (_detector != null)
            {
                pReturn = _detector.OnTouchEvent(e);
            }

            if (pReturn == true)
                return true;
            else
                return base.OnTouchEvent(e);
        }

        /// <summary>
        /// The detector also runs at dispatch time, so it sees gestures even where child views
        /// would take the touch. The event stops here only when the detector returns true.
        /// </summary>
        public override bool DispatchTouchEvent(Android.Views.MotionEvent e)
        {
            bool pReturn = false;
            if (_detector != null)
            {
                pReturn = _detector.OnTouchEvent(e);
            }
            if (pReturn == true)
                return true;
            else
                return base.DispatchTouchEvent(e);
        }
    }
}
