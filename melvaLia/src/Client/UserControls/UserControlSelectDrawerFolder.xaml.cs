using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Ext;
using weldeRel.Data;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlSelectDrawerFolder.xaml
    /// </summary>
    public partial class UserControlSelectDrawerFolder : UserControl, IClosableInPageControl
    {
        #region Events

        /// <summary>
        /// Occurs when close out action.
        /// </summary>
        public event Action<Boolean> CloseOutAction = (b) =>
        {
            //Empty so that null handler can never occur
        };

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public UserControlSelectDrawerFolder()
        {
            this.InitializeComponent();
            // The cabinet list is refreshed on Loaded rather than in the constructor; WPF can
            // raise Loaded again when the control is re-added, and each time the list is refreshed
            // again.
            Loaded += UserControlSelectDrawerFolder_Loaded;
        }

        void UserControlSelectDrawerFolder_Loaded(object sender, RoutedEventArgs e)
        {
            this.ucCabinetFolderBrowser.RefreshCabinetList(true);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the selected node.
        /// </summary>
        /// <value>The selected node.</value>
        public IAldenoTreeViewContentLoadable SelectedNode
        {
            get
            {
                return this.ucCabinetFolderBrowser.SelectedNode;
            }
        }

        /// <summary>
        /// Gets the selected doc.
        /// </summary>
        /// <value>The selected doc.</value>
        public DocModelBase SelectedDoc
        {
            get
            {
                // Returns null when no node is selected.
                if (this.ucCabinetFolderBrowser.SelectedNode != null)
                {
                    return this.ucCabinetFolderBrowser.SelectedNode.Doc;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the SelectedDocId.
        /// </summary>
        /// <value>The selected doc id.</value>
        public long SelectedDocId
        {
            get
            {
                if (this.ucCabinetFolderBrowser.SelectedNode != null)
                {
                    return this.ucCabinetFolderBrowser.SelectedNode.DocID;
                }
                // -1 means no node is selected, so callers must check for it before using the
                // value as an id.
                return -1;
            }
        }

        

        /// <summary>
        /// Gets or sets the CurentWindow to which this user Control is added.
        /// </summary>
        /// <value>The curent window.</value>
        public Window CurentWindow { get; set; }

        /// <summary>
        /// The title is looked up once when the control is created; the setter can replace it.
        /// </summary>
        private String _title = StringExt.GetStringFromResource("NewWatchedImport");

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public String Title { get { return this._title; } set { this._title = value; } }

        #endregion

        
        #region Events

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // OK reports true and Cancel false; the choice itself is read afterwards from
            // SelectedNode. The empty default handler makes a null check unnecessary.
            this.CloseOutAction(true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.CloseOutAction(false);
        }

        #endregion
    }
}
