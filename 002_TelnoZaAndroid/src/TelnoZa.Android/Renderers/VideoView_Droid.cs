/*
 * Renders the VideoView control with an Android VideoView centered in a RelativeLayout and keeps
 * the two in step in both directions. Changes to Source, IsPlaying, CurrentTime and
 * BackgroundColor on the element drive the player. The player's Prepared event and a 100 ms timer
 * write Duration, CurrentTime and IsPlaying back. _hasSource and _isPrepared gate starting,
 * pausing and seeking, and both are reset whenever the source changes.
 */
using System;
using System.ComponentModel;
using Android.Net;
using Java.IO;
using TelnoZa.Extentions;
using TelnoZa.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(VideoView), typeof(TelnoZa.Droid.Renderers.VideoView_Droid))]

namespace TelnoZa.Droid.Renderers
{
    public class VideoView_Droid : ViewRenderer<VideoView, Android.Widget.RelativeLayout>
    {
        private Android.Widget.VideoView _videoView;
        private bool _isPrepared;
        private bool _hasSource;

        public VideoView_Droid(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<VideoView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
            {
                return;
            }

            // A native control already exists, so a reused renderer keeps its player and
            // subscription instead of building a second one.
            if (Control != null)
            {
                return;
            }

            _videoView = new Android.Widget.VideoView(Context);
            var nativeView = new Android.Widget.RelativeLayout(Context);
            nativeView.AddView(_videoView);
            Android.Widget.RelativeLayout.LayoutParams layoutParams = new Android.Widget.RelativeLayout.LayoutParams(Android.Widget.RelativeLayout.LayoutParams.MatchParent, Android.Widget.RelativeLayout.LayoutParams.MatchParent);
            layoutParams.AddRule(Android.Widget.LayoutRules.CenterInParent);
            _videoView.LayoutParameters = layoutParams;
            _videoView.Prepared += OnVideoViewPrepared;

            SetNativeControl(nativeView);

            // Order matters: the background needs Control from SetNativeControl, and UpdateSource
            // must set _hasSource before UpdatePlayStatus can start playback.
            UpdateBackgroundColor();
            UpdateSource();
            UpdatePlayStatus();
        }

        protected override void Dispose(bool disposing)
        {
            if (Control != null && _videoView != null)
            {
                _videoView.Prepared -= OnVideoViewPrepared;
            }

            base.Dispose(disposing);
        }

        private void UpdateSource()
        {
            // A new source stays unprepared until Prepared fires. An empty source leaves both
            // flags false, so Start and UpdateCurrentTime then do nothing.
            _isPrepared = false;
            _hasSource = false;

            if (string.IsNullOrWhiteSpace(Element.Source))
            {
                return;
            }

            var uri = Android.Net.Uri.Parse(Element.Source);

            _videoView.SetVideoURI(uri);
            _hasSource = true;
        }

        private void UpdatePlayStatus()
        {
            if (Element.IsPlaying)
            {
                Start();
            }
            else
            {
                Pause();
            }
        }

        private void Start()
        {
            if (!_hasSource || _videoView.IsPlaying)
            {
                return;
            }

            _videoView.Start();
            // Device.StartTimer repeats TimerCallback every 100 ms until it returns false, which
            // happens once playback stops, the element is gone, or the source is cleared or not
            // yet prepared.
            Device.StartTimer(TimeSpan.FromMilliseconds(100), TimerCallback);
            if (!Element.IsPlaying)
            {
                Element.IsPlaying = true;
            }
        }

        private bool TimerCallback()
        {
            if (Element == null)
            {
                return false;
            }

            Element.CurrentTime = TimeSpan.FromMilliseconds(_videoView.CurrentPosition);
            // A stopped player with a positive Duration has finished or been paused natively, and
            // Pause then sets IsPlaying false on the element.
            if (!_videoView.IsPlaying && _videoView.Duration > 0)
            {
                Pause();
            }
            return _videoView.IsPlaying && _hasSource && _isPrepared;
        }

        private void Pause()
        {
            // Returns only when there is no source and nothing is playing; with a source it calls
            // Pause even if the player is already paused.
            if (!_hasSource && !_videoView.IsPlaying)
            {
                return;
            }

            _videoView.Pause();
            if (Element.IsPlaying)
            {
                Element.IsPlaying = false;
            }
        }

        private void UpdateCurrentTime()
        {
            if (!_isPrepared || !_hasSource)
            {
                return;
            }

            if (Element.CurrentTime.TotalMilliseconds.Equal(_videoView.CurrentPosition, 30))
            {
                return;
            }

            // SeekTo takes whole milliseconds, so any fraction is truncated.
            _videoView.SeekTo((int)Element.CurrentTime.TotalMilliseconds);
        }

        private void UpdateBackgroundColor()
        {
            if (Control == null)
            {
                return;
            }

            Control.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
        }

        private void OnVideoViewPrepared(object sender, EventArgs e)
        {
            _isPrepared = true;
            Element.Duration = TimeSpan.FromMilliseconds(_videoView.Duration);
            // IsPlaying is forced true so every prepared source starts playing. The explicit
            // UpdatePlayStatus call starts playback even when setting IsPlaying raises no change
            // event, as when it was already true.
            Element.IsPlaying = true;
            UpdatePlayStatus();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Each element property goes to the one update method that syncs it. Duration has no
            // branch, so changes to it from the element side are not applied to the player.
            if (e.PropertyName == nameof(VideoView.Source))
            {
                UpdateSource();
            }
            else if (e.PropertyName == VideoView.BackgroundColorProperty.PropertyName)
            {
                UpdateBackgroundColor();
            }
            else if (e.PropertyName == nameof(VideoView.IsPlaying))
            {
                UpdatePlayStatus();
            }
            else if (e.PropertyName == nameof(VideoView.CurrentTime))
            {
                UpdateCurrentTime();
            }

        }
    }
}
