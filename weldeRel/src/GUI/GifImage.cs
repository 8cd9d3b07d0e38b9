using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace weldeRel.GUI
{
    /// <summary>
    /// An Image that plays an animated GIF (the wait bars and loaders) in a loop while it is
    /// loaded.
    /// </summary>
    public class GifImage : Image
    {
        public static readonly DependencyProperty FrameIndexProperty =
            DependencyProperty.Register("FrameIndex", typeof(int), typeof(GifImage), new UIPropertyMetadata(0, OnFrameIndexChanged));

        private readonly GifBitmapDecoder _decoder;

        private readonly Int32Animation _animation;

        public GifImage(Uri uri)
        {
            _decoder = new GifBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            Source = _decoder.Frames[0];
            Stretch = System.Windows.Media.Stretch.None;
            int frames = _decoder.Frames.Count;
            // About ten frames a second.
            _animation = new Int32Animation(0, frames - 1, new Duration(TimeSpan.FromMilliseconds(Math.Max(frames, 1) * 100)))
            {
                RepeatBehavior = RepeatBehavior.Forever
            };
            Loaded += (s, e) => { if (frames > 1) BeginAnimation(FrameIndexProperty, _animation); };
            Unloaded += (s, e) => BeginAnimation(FrameIndexProperty, null);
        }

        public int FrameIndex
        {
            get { return (int)GetValue(FrameIndexProperty); }
            set { SetValue(FrameIndexProperty, value); }
        }

        private static void OnFrameIndexChanged(DependencyObject obj, DependencyPropertyChangedEventArgs ev)
        {
            var image = (GifImage)obj;
            image.Source = image._decoder.Frames[(int)ev.NewValue];
        }
    }
}
