// Stand-in for Hardcodet.Wpf.TaskbarNotification (a WPF notification-area icon), which no registry here
// serves. This element puts its icon and tool tip in the notification area (a Windows Forms NotifyIcon),
// opens its ContextMenu on a right click there, and shows balloons (a custom element, or a title and
// message) in a popup at the corner of the work area.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon { None, Info, Warning, Error }

    public class TaskbarIcon : FrameworkElement
    {
        Popup _balloon;
        System.Windows.Forms.NotifyIcon _notifyIcon;

        public ImageSource IconSource { get; set; }
        public string ToolTipText { get; set; }

        /// <summary>Once the markup has set the icon and tool tip, the icon is shown until the application ends.</summary>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            _notifyIcon = new System.Windows.Forms.NotifyIcon { Text = ToolTipText, Icon = ToIcon(IconSource), Visible = true };
            _notifyIcon.MouseUp += (s, args) =>
            {
                if (args.Button == System.Windows.Forms.MouseButtons.Right && ContextMenu != null)
                {
                    ContextMenu.Placement = PlacementMode.MousePoint;
                    ContextMenu.IsOpen = true;
                }
            };
            Dispatcher.ShutdownStarted += (s, args) => _notifyIcon.Dispose();
        }

        static System.Drawing.Icon ToIcon(ImageSource source)
        {
            var bitmap = source as BitmapSource;
            if (bitmap == null)
                return System.Drawing.SystemIcons.Application;
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            var stream = new MemoryStream();
            encoder.Save(stream);
            return System.Drawing.Icon.FromHandle(new System.Drawing.Bitmap(stream).GetHicon());
        }

        /// <summary>Shows the title and message for a few seconds; an error balloon's title is red.</summary>
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(new TextBlock { Text = title, FontWeight = FontWeights.Bold, Foreground = symbol == BalloonIcon.Error ? Brushes.DarkRed : Brushes.Black });
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 300 });
            ShowCustomBalloon(new Border { Child = panel, Background = SystemColors.InfoBrush, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) }, PopupAnimation.Fade, 5000);
        }

        /// <summary>Shows the element in a popup; with a timeout (ms) the popup closes by itself.</summary>
        public void ShowCustomBalloon(UIElement balloon, PopupAnimation animation, int? timeout)
        {
            CloseBalloon();
            _balloon = new Popup
            {
                Child = balloon,
                PopupAnimation = animation,
                Placement = PlacementMode.AbsolutePoint,
                HorizontalOffset = SystemParameters.WorkArea.Right,
                VerticalOffset = SystemParameters.WorkArea.Bottom,
                AllowsTransparency = true,
                StaysOpen = true,
                IsOpen = true,
            };
            if (timeout.HasValue)
            {
                var popup = _balloon;
                var timer = new System.Windows.Threading.DispatcherTimer { Interval = System.TimeSpan.FromMilliseconds(timeout.Value) };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    popup.IsOpen = false;
                };
                timer.Start();
            }
        }

        public void CloseBalloon()
        {
            if (_balloon == null)
                return;
            _balloon.IsOpen = false;
            _balloon.Child = null;
            _balloon = null;
        }
    }
}
