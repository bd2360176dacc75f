/*
 * Slides an element between optional start and end translation offsets over Duration milliseconds
 * with a sine ease-out.
 */
using Xamarin.Forms;

namespace TelnoZa.Views.TriggerActions
{
    class FloatAnimation : TriggerAction<VisualElement>
    {
        public uint Duration { get; set; } = 300;

        public double? FromTranslationY { get; set; }
        public double? ToTranslationY { get; set; }

        public double? FromTranslationX { get; set; }
        public double? ToTranslationX { get; set; }

        protected override void Invoke(VisualElement sender)
        {
            // Targets are captured before the From values move the element, so an unset To returns
            // it to its offset from before the call.
            var finalX = ToTranslationX ?? sender.TranslationX;
            var finalY = ToTranslationY ?? sender.TranslationY;

            sender.TranslationX = FromTranslationX ?? sender.TranslationX;
            sender.TranslationY = FromTranslationY ?? sender.TranslationY;

            sender.TranslateTo(finalX, finalY, length: Duration, Easing.SinOut);
        }
    }
}
