/*
 * Turns raw touch events on a view into gesture callbacks, with coordinates divided by the display
 * density. A one-finger move calls scroll with the finger's position. A two-finger move calls
 * scale with the ratio of the current finger spread to the spread at the second touch, plus the
 * midpoint fixed at that touch. A second tap within 200 ms and 100 pixels of the first calls
 * quickScale, and any action without its own case calls unfocus. OnTouch always returns false, so
 * the view still handles every event itself.
 */
using System;
using System.Threading;
using Android.Views;
using Java.Lang;
using Xamarin.Essentials;
using static Android.Views.MotionEvent;

namespace TelnoZa.Droid.Renderers
{
    public class GridListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
    {
        private Action<double, double, double> _scale;
        private Action<double, double> _scroll;
        private Action<double, double> _quickScale;
        private Action _unfocus;

        /// <summary>
        /// Pixels per density-independent unit, read once at construction and used to convert every
        /// coordinate passed to the callbacks.
        /// </summary>
        private double density;
        private double BaseDistance;
        private PointerCoords ScrollPoint = new PointerCoords();
        private PointerCoords ScalePoint = new PointerCoords();
        /// <summary>
        /// Non-null and not yet cancelled while a first tap's 200 ms window is open; CancelAfter
        /// cancels it when the window ends.
        /// </summary>
        private CancellationTokenSource doubleTapSource;
        private double prevX;
        private double prevY;
        public GridListener(Action<double, double, double> scale, Action<double, double> scroll, Action<double, double> quickScale, Action unfocus)
        {
            _scale = scale;
            _scroll = scroll;
            _quickScale = quickScale;
            _unfocus = unfocus;
            density = DeviceDisplay.MainDisplayInfo.Density;
        }

        /// <summary>
        /// Closes any open double-tap window, so the next Down starts a new window instead of
        /// counting as a second tap.
        /// </summary>
        private void BreakDoubleTap()
        {
            if (doubleTapSource != null && !doubleTapSource.IsCancellationRequested)
            {
                doubleTapSource?.Cancel();
            }
            doubleTapSource?.Dispose();
            doubleTapSource = null;
        }

        /// <summary>
        /// Measures in raw pixels, not density units. Example: previous (100,100) and new (160,180)
        /// give sqrt(60²+80²) = 100, which still passes because only a distance above 100 fails.
        /// </summary>
        private bool CheckDoubleTapCoords(double x, double y)
        {
            double xDist = x - prevX;
            double yDist = y - prevY;
            var distance = System.Math.Sqrt(xDist * xDist + yDist * yDist);
            if (distance > 100)
            {
                return false;
            }
            return true;
        }

        public bool OnTouch(Android.Views.View v, MotionEvent e)
        {
            // Up and Down keep the double-tap window open; a Move more than 100 pixels from the
            // last Down, or any other action such as a second finger, closes it.
            if (e.Action != MotionEventActions.Up && e.Action != MotionEventActions.Down)
            {
                if (e.Action == MotionEventActions.Move)
                {
                    if (!CheckDoubleTapCoords(e.GetX(), e.GetY()))
                    {
                        BreakDoubleTap();
                    }
                }
                else
                {
                    BreakDoubleTap();
                }
            }
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    {
                        if (e.PointerCount == 1)
                        {
                            //item1
                            ScrollPoint = new PointerCoords();
                            e.GetPointerCoords(0, ScrollPoint);

                            float x_coord = e.GetX();
                            float y_coord = e.GetY();
                            bool coordCheck = CheckDoubleTapCoords(x_coord, y_coord);
                            // Starts a new window when none is open, the old one has expired or
                            // this tap is too far away; otherwise this is the second tap and
                            // quickScale fires.
                            if (doubleTapSource == null || doubleTapSource.IsCancellationRequested || !coordCheck)
                            {
                                doubleTapSource = new CancellationTokenSource();
                                doubleTapSource.CancelAfter(TimeSpan.FromMilliseconds(200));
                            }
                            else
                            {
                                _quickScale(e.GetX() / density, e.GetY() / density);
                                BreakDoubleTap();
                            }

                            prevX = x_coord;
                            prevY = y_coord;
                        }
                        break;
                    }
                case MotionEventActions.Pointer2Down:
                    {
                        //item1
                        PointerCoords item1 = new PointerCoords();
                        e.GetPointerCoords(0, item1);
                        //item2
                        PointerCoords item2 = new PointerCoords();
                        e.GetPointerCoords(1, item2);

                        float x = item2.X - item1.X;
                        float y = item2.Y - item1.Y;
                        // Spread between the first two fingers when the second touches down; later
                        // moves scale relative to it, so 200 px growing to 300 px gives 1.5. The
                        // division is on doubles, so a zero spread yields infinity or NaN rather
                        // than an exception.
                        BaseDistance = System.Math.Sqrt(x * x + y * y);

                        x = (item1.X + item2.X) / 2;
                        y = (item1.Y + item2.Y) / 2;
                        ScalePoint = new PointerCoords() { X = x, Y = y };

                        break;
                    }
                case MotionEventActions.Pointer2Up:
                    {
                        // Clearing ScrollPoint stops scroll callbacks for the finger still down
                        // until the next single-finger Down sets it again.
                        ScrollPoint = null;
                        break;
                    }
                case MotionEventActions.Move:
                    {
                        if (e.PointerCount == 2)
                        {
                            //item1
                            PointerCoords item1 = new PointerCoords();
                            e.GetPointerCoords(0, item1);
                            //item2
                            PointerCoords item2 = new PointerCoords();
                            e.GetPointerCoords(1, item2);

                            float x = item2.X - item1.X;
                            float y = item2.Y - item1.Y;
                            double distance = System.Math.Sqrt(x * x + y * y);

                            var scalex = ScalePoint.X / density;
                            var scaley = ScalePoint.Y / density;
                            var overScale = distance / BaseDistance;

                            _scale(overScale, scalex, scaley);



                        }
                        if (e.PointerCount == 1 && ScrollPoint != null)
                        {
                            // Passes the absolute finger position, not a delta from the previous
                            // move.
                            var scrollx = e.GetX() / density;
                            var scrolly = e.GetY() / density;
                            _scroll(scrollx, scrolly);
                        }
                        break;
                    }
                default:
                    {
                        // Reached by Up, Cancel and any other action without a case, so every
                        // finger lift calls unfocus.
                        _unfocus();
                        break;
                    }
            }
            return false;
        }
    }
}
