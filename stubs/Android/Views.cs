// Stand-in for Android.Views, Android.Widget and Android.Text: native views with no screen behind them
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class MotionEvent : Java.Lang.Object
    {
        readonly float x;
        readonly float y;

        public MotionEvent(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float GetX() => x;
        public float GetY() => y;
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        protected View()
        {
        }

        public Context Context { get; }
        /// <summary>
        /// Always null here, where an attached Android view returns its window's token.
        /// </summary>
        public IBinder WindowToken => null;
        public StatusBarVisibility SystemUiVisibility { get; set; }

        public virtual bool OnTouchEvent(MotionEvent e) => false;
        public virtual bool DispatchTouchEvent(MotionEvent e) => OnTouchEvent(e);

        protected virtual void OnVisibilityChanged(View changedView, ViewStates visibility)
        {
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup()
        {
        }
    }

    public class GestureDetector : Java.Lang.Object
    {
        readonly IOnGestureListener listener;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// Unlike Android, this never reads the motion or calls the listener, so OnFling never
        /// fires here.
        /// </summary>
        public bool OnTouchEvent(MotionEvent e) => false;

        public interface IOnGestureListener
        {
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2
    }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Nothing is hidden and false is always returned, as if no keyboard were showing.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;
        public bool HideSoftInputFromWindow(IBinder windowToken, int flags) => false;
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        /// <summary>
        /// Instead of drawing a toast, this passes its text to PhoneRecorder, which the phone
        /// prints.
        /// </summary>
        public void Show() => PhoneRecorder.Record("toast: " + text);
    }

    public class EditText : Android.Views.View
    {
        public EditText(Context context) : base(context)
        {
        }

        public Android.Text.InputTypes InputType { get; set; }
        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }
        public string Text { get; set; } = "";
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
        TextVariationPassword = 0x80
    }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod
    {
    }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
    }
}
