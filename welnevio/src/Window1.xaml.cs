/*
 * Shows the print-pause settings for editing: it copies four ClientSettings values into bindable
 * properties, makes itself the data context, and writes the edited values back only when btnOK is
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;
using weldeRel;
using weldeRel.Settings;
using weldeRel.GUI;

namespace welnevio
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
            BrandingUtil.LoadBrandedStringDictionary("welnevio");

            // The pairing crosses names: DoPauseBig feeds doConcatWaite and PauseSmallTime feeds
            // pauseWaiteTime; btnOK writes them back with the same pairing.
            doConcatWaite = ClientSettings.Instance.DoPauseBig;
            doPauseWaite = ClientSettings.Instance.DoPauseSmall;
            pauseWaiteTime = ClientSettings.Instance.PauseSmallTime;
            concatWaiteTime = ClientSettings.Instance.PauseBigTime;

            // Set after the properties are loaded, so that XAML bindings resolve against this
            // window's properties.
            DataContext = this;
        }
        void ButtonClickManager(object sender, RoutedEventArgs e)
        {
            const int intUserDidNotCancel = 0;
            string strButtonName = (sender as Button).Name;

            switch (strButtonName)
            {
                case "btnOK":
                    ClientSettings.Instance.DoPauseBig = this.doConcatWaite;
                    ClientSettings.Instance.DoPauseSmall = this.doPauseWaite;
                    ClientSettings.Instance.PauseSmallTime = this.pauseWaiteTime;
                    ClientSettings.Instance.PauseBigTime = this.concatWaiteTime;
                    break;

                case "btnCancel":
                    //No handling needed.
                    break;
            }
            // The constant is always 0, so every button click closes the window, whether or not
            // settings were saved.
            if (intUserDidNotCancel == 0)
            {
                this.Close();
            }
        }
        public bool doPauseWaite { get; set; }

        public int pauseWaiteTime { get; set; }

        public bool doConcatWaite { get; set; }

        public int concatWaiteTime { get; set; }
    }
}
