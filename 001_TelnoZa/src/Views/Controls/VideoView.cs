/*
 * Bindable state for a video player. CurrentTime and Duration feed a progress ratio and the
 * elapsed and remaining labels, while setting Progress seeks by converting the ratio back into
 * CurrentTime. The two change callbacks call each other through these properties, and the equality
 * check on the recomputed time stops the loop.
 */
using System;
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    public class VideoView : ContentView
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(VideoView));
        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public static readonly BindableProperty IsPlayingProperty =
            BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(VideoView), false, BindingMode.TwoWay);
        public bool IsPlaying
        {
            get => (bool)GetValue(IsPlayingProperty);
            set => SetValue(IsPlayingProperty, value);
        }

        /// <summary>
        /// OneWayToSource pushes values set on this view out to the bound source; each change
        /// recomputes progress and labels.
        /// </summary>
        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(nameof(Duration), typeof(TimeSpan), typeof(VideoView), TimeSpan.Zero, BindingMode.OneWayToSource, propertyChanged: OnTimeChanged);
        public TimeSpan Duration
        {
            get => (TimeSpan)GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        public static readonly BindableProperty CurrentTimeProperty =
            BindableProperty.Create(nameof(CurrentTime), typeof(TimeSpan), typeof(VideoView), TimeSpan.Zero, BindingMode.TwoWay, propertyChanged: OnTimeChanged);
        public TimeSpan CurrentTime
        {
            get => (TimeSpan)GetValue(CurrentTimeProperty);
            set => SetValue(CurrentTimeProperty, value);
        }

        /// <summary>
        /// Ratio of CurrentTime to Duration, e.g. 0.25 at 30 s of 120 s; writing it seeks.
        /// </summary>
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(double), typeof(VideoView), 0d, BindingMode.TwoWay, propertyChanged: OnProgressPropertyChanged);
        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public static readonly BindableProperty StartTimeLabelProperty =
            BindableProperty.Create(nameof(StartTimeLabel), typeof(string), typeof(VideoView), "0:00", BindingMode.OneWay);
        public string StartTimeLabel
        {
            get => (string)GetValue(StartTimeLabelProperty);
            set => SetValue(StartTimeLabelProperty, value);
        }

        public static readonly BindableProperty EndTimeLabelProperty =
            BindableProperty.Create(nameof(EndTimeLabel), typeof(string), typeof(VideoView), string.Empty, BindingMode.OneWay);
        public string EndTimeLabel
        {
            get => (string)GetValue(EndTimeLabelProperty);
            set => SetValue(EndTimeLabelProperty, value);
        }

        public VideoView()
        {
        }

        /// <summary>
        /// Seek entry point used by the progress callback.
        /// </summary>
        public void SetCurrentTime(TimeSpan time)
        {
            CurrentTime = time;
        }

        void UpdateProgress()
        {
            // A zero Duration would make the division NaN or infinite, so progress falls back to
            // 0.
            if (Duration.TotalMilliseconds > 0)
                Progress = CurrentTime.TotalMilliseconds / Duration.TotalMilliseconds;
            else
                Progress = 0;

            // At 30 s of 120 s this is -90 s; custom TimeSpan formats drop the sign, so the labels
            // read "0:30" and "-1:30".
            var timeLeft = CurrentTime - Duration;
            StartTimeLabel = CurrentTime.ToString(@"m\:ss");
            EndTimeLabel = "-" + timeLeft.ToString(@"m\:ss");

            // Only ever clears IsPlaying, once CurrentTime equals Duration; it never starts
            // playback.
            IsPlaying &= CurrentTime != Duration;
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return base.OnMeasure(widthConstraint, heightConstraint);
        }

        /// <summary>
        /// Shared by Duration and CurrentTime, so either change refreshes Progress and both labels.
        /// </summary>
        static void OnTimeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as VideoView)?.UpdateProgress();
        }

        static void OnProgressPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue is TimeSpan oldProg && newValue is TimeSpan prog && prog == oldProg)
                return;

            if (bindable is VideoView video)
            {
                // With a 120 s Duration, a Progress of 0.5 gives 60 s; returning when that already
                // matches CurrentTime stops UpdateProgress and this callback from re-triggering
                // each other.
                var newTime = TimeSpan.FromSeconds(video.Duration.TotalSeconds * (double)newValue);
                if (newTime == video.CurrentTime)
                    return;
                video.SetCurrentTime(newTime);
            }
                
        }
    }
}
