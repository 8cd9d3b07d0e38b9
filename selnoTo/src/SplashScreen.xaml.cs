/*
 * Holds shared client session values in static properties and shows a splash window, whose latest
 * instance is kept in a static field.
 */
using weldeRel;

namespace selnoTo
{
    /// <summary>
    /// The server address, port and user live in static properties, so all code in the assembly
    /// shares one copy; nothing here sets them.
    /// </summary>
    internal static class clientInfo
    {
        public static string ServerActiveIP { get; set; }
        public static int ServerActivePort { get; set; }
        public static weldeRel.Data.AldenoUser UserActive { get; set; }
    }

    public partial class SplashScreen
    {
        private static SplashScreen splashscreen;

        /// <summary>
        /// Initializes a new instance of the <see cref="SplashScreen"/> class.
        /// </summary>
        private SplashScreen()
        {
            InitializeComponent();


            System.Windows.Media.Imaging.BitmapImage img = new System.Windows.Media.Imaging.BitmapImage();
            img.BeginInit();
            // The pack URI goes through BrandingImageSource.GetPathUri and the returned Uri is
            // loaded; UriSource must be set between BeginInit and EndInit to take effect.
            img.UriSource = BrandingImageSource.GetPathUri("pack://application:,,,/selnoTo;component/Resource/Splash_Main.png");
            img.EndInit();
            splashScreenImage.Source = img;
        }

        /// <summary>
        /// Shows the splash screen.
        /// </summary>
        public static void ShowSplashScreen()
        {
            // Each call builds a new window and replaces the stored reference, so Instance returns
            // the latest one.
            splashscreen = new SplashScreen();
            splashscreen.Show();           
        }
        /// <summary>
        /// Gets the instance of the Splashscreen
        /// </summary>
        public static SplashScreen Instance
        {
            get { return splashscreen; }
            set { splashscreen = value; }
        }
    }
}
