/*
 * Asks the user how to resolve a library import collision by merging, renaming or cancelling. A
 * button handler records the choice in ReturnCode, then raises CloseOutAction with true so the
 * hosting page can close the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.GUI;
using weldeRel.Ext;

namespace melvaLia.GUI
{
    /// <summary>
    /// Interaction logic for UserControlLibraryImportCollision.xaml
    /// </summary>
    public partial class UserControlLibraryImportCollision : UserControl, IClosableInPageControl
    {
        public ColisionResults ReturnCode { get; set; }

        public UserControlLibraryImportCollision()
        {
            InitializeComponent();
            // Cancel is the starting value, so ReturnCode stays Cancel if the control is closed
            // without a button click.
            this.ReturnCode = ColisionResults.Cancel;
        }

        private void BottomeRowButtonManager(object sender, RoutedEventArgs e)
        {
            // The choice is matched on the clicked button's XAML name; an unmatched name leaves
            // ReturnCode unchanged but still closes the control.
            switch((sender as Button).Name)
            {
                case "btnMerge":
                    this.ReturnCode = ColisionResults.Merge;
                    break;
                case "btnRename":
                    this.ReturnCode = ColisionResults.Rename;
                    break;
                case "btnCancel":
                    this.ReturnCode = ColisionResults.Cancel;
                    break;
                default:
                    break;
            }

            // ReturnCode is set before CloseOutAction fires, so event handlers read the chosen
            // result.
            this.CallClosing();
        }

        #region In Page Control Implementation

        public event Action<bool> CloseOutAction;

        private void CallClosing()
        {
            // With no subscribers, closing does nothing.
            if (CloseOutAction != null)
            {
                CloseOutAction(true);
            }
        }

        public System.Windows.Window CurentWindow { get; set; }

        #region IAldenoPageAction Members

        public string Title
        {
            get
            {
                return StringExt.GetStringFromResource("LibraryImportCollision");
            }
            // Assigned values are discarded, so Title always comes from the
            // "LibraryImportCollision" resource.
            set
            {

            }
        }

        #endregion//IAldenoPageAction members

        #endregion//In Page Control Implementation
    }
}
