/*
 * Shows a list of envelope items and starts downloads for the ones marked selected. LoadItems
 * wraps each incoming envelope in a DocusignEnvelopeModel and adds it to an observable collection,
 * and every change to that collection re-binds EnvelopeList to it. DownloadSelectedItems reads the
 * grid's data source back, picks the selected items and hands each one to a server task client on
 * its own thread.
 */
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for DocusignEnvelopeDisplay.xaml
    /// </summary>
    public partial class DocusignEnvelopeDisplay : UserControl
    {
        ObservableCollection<DocusignEnvelopeModel> _docusignItems = new ObservableCollection<DocusignEnvelopeModel>();
        List<DocusignEnvelopeModel> _selectedItems = new List<DocusignEnvelopeModel>();
        public DocusignEnvelopeDisplay()
        {
            InitializeComponent();
            _docusignItems.CollectionChanged += _docusignItems_CollectionChanged;
        }



        public void LoadItems(IEnumerable<DocuSignAPI.Models.FolderItemV2DTO> envelopes)
        {
            // Clearing first means a new call replaces the list rather than appending to it; the
            // clear and each Add all raise CollectionChanged.
            _docusignItems.Clear();
            foreach (var envelope in envelopes)
            {
                var docusignEnvelope = new DocusignEnvelopeModel(envelope);
                _docusignItems.Add(docusignEnvelope);
            }
        }
        private void _docusignItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            EnvelopeList.DataSource = _docusignItems;
        }

        public bool DownloadSelectedItems(long docId)
        {
            var loader = new DocuSignAPI.DocuSignApi("");

            // The items are found only when the data source is a List<AldenoDocusignEnvelope>; any
            // other type gives null here and the method returns false.
            var selectedItems = (EnvelopeList.DataSource as List<AldenoDocusignEnvelope>)?.Where(item => item.IsSelected).ToList();
            var selectEnvelopes = new List<FileDownloadInfo>();
            if (selectedItems != null && selectedItems.Count() > 0)
            {
                for (int i = 0; i < selectedItems.Count; i++)
                {
                    // Copying into a loop-local variable gives each thread's lambda its own
                    // envelope.
                    var envelope = selectedItems[i];
                    // The threads are never joined, so a true result means the downloads were
                    // started, not that they finished.
                    var t = new Thread(() =>
                    {
                        using (var tasks = ServerTaskClientExt.GetServerTaskClient())
                        {
                            tasks.DownloadEnvelopeDocs(envelope, docId);
                        }
                    });
                    t.Start();
                }
                return true;
            }
            return false;
        }
    }
}
