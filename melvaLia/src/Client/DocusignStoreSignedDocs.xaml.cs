/*
 * Lists envelopes fetched from the server and downloads the selected ones into a folder chosen in
 * the cabinet browser. On load it refreshes the cabinet tree and binds the envelope list. Download
 * needs a selected node whose Doc is not a cabinet model, and it closes the host with true only
 * after a successful download. Close reports false through the same CloseOutAction event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using weldeRel.GUI;
using weldeRel.Ext;
using weldeRel.Data;
using System.Windows.Media.Animation;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for DocusignStoreSignedDocs.xaml
    /// </summary>
    public partial class DocusignStoreSignedDocs : UserControl, IClosableInPageControl
    {
        public DocusignStoreSignedDocs()
        {
            this.InitializeComponent();

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs outside the try block, so the tree is refreshed even when the envelope
            // fetch fails.
            ucCabinetFolderBrowser.RefreshCabinetList(false);

            try
            {
                List<AldenoDocusignEnvelope> envelopes = new List<AldenoDocusignEnvelope>();

                // The client is disposed before the list is bound; any failure shows an error box
                // and leaves the list unbound.
                using (var wcfServices = ServerTaskClientExt.GetServerTaskClient())
                {
                    envelopes = wcfServices.DocusignGetEnvelopes();
                }

                DocusignEnvelopeList.EnvelopeList.DataSource = envelopes;
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Download_Click(object sender, RoutedEventArgs e)
        {
            if (ucCabinetFolderBrowser.SelectedNode == null)
            {
                MessageBox.Show("Please select a location to store files to.");
                return;
            }
            // Cabinet nodes are ignored silently, unlike an empty selection, which prompts the
            // user.
            if (ucCabinetFolderBrowser.SelectedNode.Doc is AldenoCabinetModel)
            {
                return;
            }

            // If the download does not succeed, the control stays open.
            if (DocusignEnvelopeList.DownloadSelectedItems(ucCabinetFolderBrowser.SelectedNode.DocID))
            {
                CallClose(true);
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            CallClose(false);
        }

        private void CallClose(bool value)
        {
            // The event may have no subscribers, so it is only raised when set.
            if (CloseOutAction != null)
                CloseOutAction(value);
        }

        #region IClosableInPageControl Members

        public event Action<bool> CloseOutAction;

        public Window CurentWindow { get; set; }

        public string Title
        {
            get
            {
                // The title always comes from this resource lookup, because the setter discards
                // any assigned value.
                return ResourceUtility.RetrieveResource("RightSignatureAccountSetup");
            }
            set { }
        }

        public bool ShowTitleBox
        {
            get { return false; }
            set { }
        }

        #endregion
    }
}
