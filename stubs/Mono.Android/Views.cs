// Stand-in for Mono.Android: views, widgets and graphics the head's renderers touch; nothing is drawn.
using System;
using System.Collections.Generic;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb) => _argb = argb;

        public static Color Transparent => new Color(0);

        public static explicit operator int(Color color) => color._argb;

        public int ToArgb() => _argb;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public int ResourceId { get; set; }
    }

    public class GradientDrawable : Drawable
    {
        public int Color { get; private set; }

        public void SetColor(int argb) => Color = argb;
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 0x1,
        TextVariationVisiblePassword = 0x90,
        TextFlagNoSuggestions = 0x80000
    }
}

namespace Android.Views
{
    public enum MeasureSpecMode
    {
        Unspecified = 0,
        AtMost = int.MinValue,
        Exactly = 0x40000000
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Pointer2Down = 261,
        Pointer2Up = 262
    }

    public class MotionEvent : Java.Lang.Object
    {
        private readonly List<PointerCoords> _pointers = new List<PointerCoords>();

        public MotionEvent(MotionEventActions action, params PointerCoords[] pointers)
        {
            Action = action;
            _pointers.AddRange(pointers);
        }

        public MotionEventActions Action { get; }

        public int PointerCount => _pointers.Count;

        public float GetX() => _pointers.Count > 0 ? _pointers[0].X : 0;

        public float GetY() => _pointers.Count > 0 ? _pointers[0].Y : 0;

        // The pointers are numbered in the order they touched.
        public int GetPointerId(int pointerIndex) => pointerIndex;

        public void GetPointerCoords(int pointerIndex, PointerCoords outPointerCoords)
        {
            outPointerCoords.X = _pointers[pointerIndex].X;
            outPointerCoords.Y = _pointers[pointerIndex].Y;
        }

        public class PointerCoords : Java.Lang.Object
        {
            public float X { get; set; }
            public float Y { get; set; }
        }
    }

    public class View : Java.Lang.Object
    {
        public View(Android.Content.Context context) => Context = context;

        public Android.Content.Context Context { get; }

        public int Id { get; set; }

        public float Rotation { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public Android.Graphics.Drawables.Drawable Background { get; set; }

        public ViewGroup Parent { get; internal set; }

        /// <summary>
        /// The color is dropped: the new GradientDrawable keeps color 0, whereas Android gives the
        /// view a background drawable of the given color.
        /// </summary>
        public void SetBackgroundColor(Android.Graphics.Color color) => Background = new Android.Graphics.Drawables.GradientDrawable();

        public event EventHandler<TouchEventArgs> Touch;

        // A touch on the view (the device's finger): its listeners get it; returns whether one handled it.
        public bool DispatchTouchEvent(MotionEvent e)
        {
            var args = new TouchEventArgs(false, e);
            Touch?.Invoke(this, args);
            return args.Handled;
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Android.Content.Context context) : base(context)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child)
        {
            // There is no check for a child that already has a parent; Android throws
            // IllegalStateException in that case.
            child.Parent = this;
            _children.Add(child);
        }

        public void AddView(View child, int index, LayoutParams layoutParams)
        {
            child.LayoutParameters = layoutParams;
            child.Parent = this;
            // Out-of-range indexes are clamped, so -1 inserts at the front; Android appends for -1
            // and throws for other invalid indexes.
            _children.Insert(Math.Min(Math.Max(index, 0), _children.Count), child);
        }

        // Nothing here takes a touch away from the view that was pressed (no scrolling is drawn), so there is nothing to stop.
        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Android.Content.Context _context;

        private LayoutInflater(Android.Content.Context context) => _context = context;

        public static LayoutInflater From(Android.Content.Context context) => new LayoutInflater(context);

        /// <summary>
        /// No layout is read and root is ignored: an empty View tagged with the resource id comes
        /// back, unlike Android, which builds the layout's view tree.
        /// </summary>
        public View Inflate(int resource, ViewGroup root) => new View(_context) { Id = resource };
    }
}

namespace Android.Widget
{
    public enum LayoutRules
    {
        Above = 2,
        CenterInParent = 13
    }

    public class RelativeLayout : Android.Views.ViewGroup
    {
        public RelativeLayout(Android.Content.Context context) : base(context)
        {
        }

        public new class LayoutParams : Android.Views.ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public IDictionary<LayoutRules, int> Rules { get; } = new Dictionary<LayoutRules, int>();

            public void AddRule(LayoutRules verb) => Rules[verb] = -1;

            public void AddRule(LayoutRules verb, int subject) => Rules[verb] = subject;
        }
    }

    public class EditText : Android.Views.View
    {
        public EditText(Android.Content.Context context) : base(context)
        {
        }

        public Android.Text.InputTypes InputType { get; private set; }

        public void SetRawInputType(Android.Text.InputTypes type) => InputType = type;
    }

    // A video surface: it keeps the address and the play state it is given; there is nothing to decode.
    public class VideoView : Android.Views.View
    {
        public VideoView(Android.Content.Context context) : base(context)
        {
        }

        public event EventHandler Prepared;

        public Android.Net.Uri VideoUri { get; private set; }

        public bool IsPlaying { get; private set; }

        public int CurrentPosition { get; private set; }

        /// <summary>
        /// This is always 0 here; Android reports the length of the loaded media.
        /// </summary>
        public int Duration => 0;

        public void SetVideoURI(Android.Net.Uri uri)
        {
            VideoUri = uri;
            // Prepared fires at once inside SetVideoURI, whereas Android raises it later, after
            // the media has been prepared.
            Prepared?.Invoke(this, EventArgs.Empty);
        }

        public void Start() => IsPlaying = true;

        public void Pause() => IsPlaying = false;

        public void SeekTo(int msec) => CurrentPosition = msec;
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool AllowUniversalAccessFromFileURLs { get; set; }
    }

    public class WebView : Android.Views.View
    {
        public WebView(Android.Content.Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public void LoadUrl(string url) => Url = url;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : global::Android.Views.ViewGroup
    {
        public BottomNavigationView(global::Android.Content.Context context) : base(context)
        {
        }

        public int LabelVisibilityMode { get; set; }

        public object ItemIconTintList { get; set; }

        public int ItemIconSize { get; set; }
    }
}
