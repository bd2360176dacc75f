using FFImageLoading.Forms;
using System;
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    public class ZoomableImage : CachedImage
    {
        public double MinScale { get; set; } = 1;
        public double MaxScale { get; set; } = 2;

        private double TargetScale;

        /// <summary>
        /// -1 means no drag is in progress; the first ScrollImage call records the anchor point.
        /// </summary>
        private double CurrentX = -1;
        private double CurrentY = -1;

        /// <summary>
        /// Get the value to translate the object in order to scale around the given point.
        /// </summary>
        /// <param name="x1">Image X coordinate.</param>
        /// <param name="y1">Image Y coordinate.</param>
        /// <param name="s">The current scale.</param>
        private (double, double) GetScrollPosition(double x1, double y1, double s)
        {
            // Offset from the view centre to the point, scaled by (s - 1). Width 200, x1 50, s 2
            // gives 50.
            double xDes = Width / 2 - x1,
                   yDes = Height / 2 - y1,
                   xCal = xDes * s - xDes,
                   yCal = yDes * s - yDes;

            return (xCal, yCal);
        }

        public void ScaleImage(double s, double x, double y)
        {

            // Pinch input is ignored while a quick scale or drag animation is running.
            if (this.AnimationIsRunning("QuickScale") || this.AnimationIsRunning("Scroll"))
                return;

            this.AbortAnimation("Scale");

            if (TargetScale == 0)
                TargetScale = Scale;         

            // s is a factor on the current Scale, and the result is clamped to [MinScale,
            // MaxScale].
            TargetScale = s * Scale;
            if (TargetScale < MinScale)
                TargetScale = MinScale;
            if (TargetScale > MaxScale)
                TargetScale = MaxScale;

            // Get the translation to keep
            var (tx, ty) = GetScrollPosition(x, y, Scale / TargetScale);
            var toTranslateX = TranslationX - tx;
            var toTranslateY = TranslationY - ty;
            TrimTranslation(ref toTranslateX, ref toTranslateY, TargetScale);

            Animation parentAnimation = new Animation();

            var scaleAnim = new Animation((a) => { Scale = a; }, Scale, TargetScale);
            parentAnimation.Add(0, 1, scaleAnim);

            var transXAnim = new Animation((a) => { TranslationX = a; }, TranslationX, toTranslateX);
            parentAnimation.Add(0, 1, transXAnim);

            var transYAnim = new Animation((a) => { TranslationY = a; }, TranslationY, toTranslateY);
            parentAnimation.Add(0, 1, transYAnim);

            parentAnimation.Commit(this, "Scale", length: 50);
        }

        double startTranslationX, startTranslationY;

        /// <summary>
        /// Translate the image to the given X/Y coordinates
        /// </summary>
        public void ScrollImage(double x, double y)
        {
            if (this.AnimationIsRunning("Scale") || this.AnimationIsRunning("QuickScale"))
                return;

            // Later positions are measured from this anchor, and added to the translation held
            // when the drag started.
            if (CurrentX == -1)
            {
                CurrentX = x;
                CurrentY = y;

                startTranslationX = TranslationX;
                startTranslationY = TranslationY;
            }

            // Compute the translation and trim it to the limits
            var relativeX = x - CurrentX;
            var relativeY = y - CurrentY;

            double toTranslateX = startTranslationX + relativeX,
                   toTranslateY = startTranslationY + relativeY;

            TrimTranslation(ref toTranslateX, ref toTranslateY, Scale);

            // Start the animation

            this.AbortAnimation("Scroll");

            Animation parentAnimation = new Animation();

            var transXAnim = new Animation((a) => { TranslationX = a; }, TranslationX, toTranslateX);
            parentAnimation.Add(0, 1, transXAnim);

            var transYAnim = new Animation((a) => { TranslationY = a; }, TranslationY, toTranslateY);
            parentAnimation.Add(0, 1, transYAnim);

            parentAnimation.Commit(this, "Scroll", length: 50);
        }

        /// <summary>
        /// Resize the image to be as big as the container or returns to normal
        /// </summary>
        public void QuickScale(double x, double y)
        {
            // A quick scale overrides any pinch or drag in progress.
            this.AbortAnimation("Scale");
            this.AbortAnimation("Scroll");

            if (this.AnimationIsRunning("QuickScale"))
                return;

            // Toggles around 1.5 × MinScale: below it zoom to MaxScale, above it return to
            // MinScale. Exactly at the threshold nothing changes.
            if (TargetScale < MinScale * 1.5)
                TargetScale = MaxScale;
            else if (TargetScale > MinScale * 1.5) 
                TargetScale = MinScale;

            var (tx, ty) = GetScrollPosition(x, y, TargetScale);
            TrimTranslation(ref tx, ref ty, TargetScale);

            Animation parentAnimation = new Animation();

            var scaleAnim = new Animation((a) => { Scale = a; }, Scale, TargetScale);
            parentAnimation.Add(0, 1, scaleAnim);

            var transXAnim = new Animation((a) => { TranslationX = a; }, TranslationX, tx);
            parentAnimation.Add(0, 1, transXAnim);

            var transYAnim = new Animation((a) => { TranslationY = a; }, TranslationY, ty);
            parentAnimation.Add(0, 1, transYAnim);

            parentAnimation.Commit(this, "QuickScale", length: 100, easing: Easing.Linear);

            // Reset current translation
            CurrentX = -1;
            // Forces the next ScrollImage call to take a fresh anchor against the new translation.
            CurrentY = -1;
        }

        /// <summary>
        /// Reset X scrolling (in case we are btwn focus -> unfocus)
        /// </summary>
        public void FinishScroll()
        {
            // ScrollImage checks only CurrentX, so this alone ends the drag.
            CurrentX = -1;
        }

        /// <summary>
        /// Trim the given translation value with the given scale
        /// </summary>
        public void TrimTranslation(ref double tx, ref double ty, double scale)
        {
            // Account for the "white" space around the image, since we allow the image to "scale out" of its bounds, we just add to
            // to the right and to the bottom
            double w = Width - OffsetX,
                   h = Height - OffsetY;

            // Half the amount by which the scaled size exceeds the view. Width 200, OffsetX 0,
            // scale 2 gives ±100; at scale 1 or less the limit is 0.
            double lateralLimit = Math.Max((w * scale - Width) / 2, 0),
                   longLimit = Math.Max((h * scale - Height) / 2, 0);

            // Min-Max the translation
            if (tx > lateralLimit)
                tx = lateralLimit;
            if (tx < -lateralLimit)
                tx = -lateralLimit;
            if (ty > longLimit)
                ty = longLimit;
            if (ty < -longLimit)
                ty = -longLimit;
        }

        /// <summary>
        /// Subtracted from Width and Height when computing the translation limits.
        /// </summary>
        public double OffsetX;
        public double OffsetY;
    }
}
