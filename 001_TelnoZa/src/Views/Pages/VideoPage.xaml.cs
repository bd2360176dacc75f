/*
 * Shows a video with on-screen controls that hide themselves after a delay while the video plays.
 * A timer hides the controls, and it runs only while the page is shown and the video is playing.
 * Playback state comes from the video view's PropertyChanged event, which is subscribed in
 * OnAppearing and removed in OnDisappearing. Tapping the background shows or hides the controls,
 * and showing them during playback restarts the countdown.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Timers;
using TelnoZa.Views.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using 
Xamarin.Forms.Xaml;

namespace TelnoZa.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoPage : ContentPage
    {
        /// <summary>
        /// Null whenever no hide countdown is running; StartTimer replaces it and KillTimer clears
        /// it.
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Defaults to false, but the constructor sets it to true so the controls start visible.
        /// </summary>
        public static readonly BindableProperty UIVisibleProperty = BindableProperty.Create(nameof(UIVisible), typeof(bool),
            typeof(VideoPage), false);

        public bool UIVisible
        {
            get { return (bool) GetValue(UIVisibleProperty); }
            set { SetValue(UIVisibleProperty, value); }
        }

        public VideoPage()
        {
            InitializeComponent();
            UIVisible = true;
        }

        void VideoView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is VideoView))
                return;

            if (e.PropertyName == "IsPlaying")
            {
                if (videoView.IsPlaying)
                    StartTimer();
                else
                    KillTimer();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            videoView.PropertyChanged += VideoView_PropertyChanged;

            if (videoView.IsPlaying)
                StartTimer();
        }

        protected override void OnDisappearing()
        {
            videoView.PropertyChanged -= VideoView_PropertyChanged;
            KillTimer();

            base.OnDisappearing();
        }

        public void StartTimer(int interval = 2500)
        {
            // Stops any earlier timer first, so a restart never leaves two timers hiding the
            // controls.
            KillTimer();

            _timer = new Timer(interval);
            _timer.Elapsed += OnHideTimerElapsed;
            _timer.Start();
        }

        public void KillTimer()
        {
            // Detaching the handler before disposal means KillTimer also works when no timer
            // exists.
            if (_timer != null)
                _timer.Elapsed -= OnHideTimerElapsed;

            _timer?.Dispose();

            _timer = null;
        }

        void Background_Tapped(object sender, EventArgs e)
        {
            UIVisible = !UIVisible;

            // Only showing the controls while the video plays starts the countdown.
            if (UIVisible)
                if(videoView.IsPlaying)
                    StartTimer();
        }

        void OnPlayPauseClicked(object sender, EventArgs e)
        {
            // A finished video has Progress 1.0, so it is rewound to zero before playing again.
            if (!videoView.IsPlaying && videoView.Progress == 1.0)
                videoView.CurrentTime = TimeSpan.Zero;

            videoView.IsPlaying = !videoView.IsPlaying;
        }

        private void OnHideTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed is raised off the UI thread, so the change to the bindable property is sent
            // to the main thread.
            MainThread.BeginInvokeOnMainThread(delegate { UIVisible = false; });
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "IsPlaying")
            {
                if (videoView.IsPlaying)
                    StartTimer();
                else
                    KillTimer();
            }
        }
    }
}
