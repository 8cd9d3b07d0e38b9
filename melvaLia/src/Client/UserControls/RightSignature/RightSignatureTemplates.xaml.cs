/*
 * A WPF control that fetches e-signature templates from a server service page by page on a
 * background thread and lists them with thumbnails. Each page arrives as XML; its templates are
 * sent to the UI thread and added to the collection bound to the list. The shared error flag and
 * page counters carry state across recursive page loads. When loading ends, the control hides the
 * wait dialog and, on error, shows a message and closes. The buttons set templateAction (and the
 * selected GUID) before raising CloseOutAction, so a host reads those properties inside its
 * callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

using System.Xml.Linq;
using System.Linq;

using weldeRel.GUI;
using System.Web;
using weldeRel.Ext;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls.RightSignature
{
    public partial class RightSignatureTemplates : UserControl, IClosableInPageControl
    {
        public event Action<bool> CloseOutAction;

        /// <summary>
        /// Set when any page fails. Deeper recursive calls then skip the server request but still
        /// advance the page counter.
        /// </summary>
        private bool error = false;

        /// <summary>
        /// Read from the "total-pages" element. It stays 0 if that element fails to parse, so no
        /// further pages are requested.
        /// </summary>
        private int totalPages = 0;
        private ObservableCollection<TemplateInfo> templatesInfo = new ObservableCollection<TemplateInfo>();

        //GIF image for wait content
        private GifImage waitImage;

        /// <summary>
        /// Makes the result step run once: the innermost recursive call reaches it first and clears
        /// it, so outer calls skip it.
        /// </summary>
        private bool showResults = true;
        /// <summary>
        /// One-based page number passed to the Templates request.
        /// </summary>
        private int currentPage = 1;

        public ESignTemplateAction templateAction { get; set; }
        public string selectedTemplateGuid { get; set; }

        public Window CurentWindow { get; set; }

        public RightSignatureTemplates()
        {
            InitializeComponent();

            //set wait animation
            waitImage = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
            spnlWaitContent.Children.Add(waitImage);
            lstTemplates.ItemsSource = templatesInfo;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs the network calls off the UI thread. As a background thread, it does not keep
            // the process alive when the app exits.
            var tLoadTemplates = new Thread(LoadTemplates);
            tLoadTemplates.IsBackground = true;
            tLoadTemplates.Start();
        }
        private void LoadTemplates()
        {
            using (var aldeNoServices = ServerTaskClientExt.GetServerTaskClient())
            {
                if (!error)
                {
                    try
                    {
                        // For example, if page 1 reports total-pages 3, the recursion below
                        // requests pages 2 and 3.
                        XDocument xDocument = XDocument.Parse(aldeNoServices.Templates(currentPage));
                        XElement err = xDocument.Root.Element("error");
                        if (err != null)
                        {
                            DebugLogger.WriteLine("RightSignatureCreateTemplate", err.Value);
                            error = true;
                        }
                        else
                        {
                            int.TryParse(xDocument.Root.Element("total-pages").Value, out totalPages);
                            List<XElement> xTemporaryTeplatesList = xDocument.Root.Element("templates").Elements("template").ToList(); ;
                            AddTemplatesToList(xTemporaryTeplatesList);
                        }
                    }
                    catch (System.ServiceModel.EndpointNotFoundException ex)
                    {
                        DebugLogger.WriteException(ex);
                        error = true;
                    }
                    catch (System.ServiceModel.FaultException<weldeRel.Commands.AldenoServerError> ex)
                    {
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                        error = true;
                    }
                    catch (Exception ex)
                    {
                        DebugLogger.WriteException(ex);
                        error = true;
                    }
                    finally
                    {
                        if (aldeNoServices != null)
                        {
                            try { aldeNoServices.Close(); }
                            catch (Exception ex) { DebugLogger.WriteException(ex); aldeNoServices.Abort(); }
                        }
                    }
                }
                // Advances even after an error. Because totalPages is then unchanged, recursion
                // continues only if an earlier page set a higher count.
                currentPage++;
                if (currentPage <= totalPages)
                {
                    // The recursion happens inside the using block, so each page opens its own
                    // client while the outer clients are still held.
                    LoadTemplates();
                }
            }
            // Reached once per recursion level, after all deeper pages have finished.
            if (showResults)
            {
                LoadTemplatesResults();
                showResults = false;
            }
        }
        private void AddTemplatesToList (List<XElement> templates)
        {
            foreach (XElement template in templates)
            {
                TemplateInfo info = new TemplateInfo()
                {
                    Guid = template.Element("guid").Value,
                    Name = template.Element("subject").Value
                };
                // The bound ObservableCollection is changed and the BitmapImage is built on the UI
                // thread. The thumbnail URL is URL-decoded first.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    info.ThumbnailSource = new BitmapImage(new Uri(HttpUtility.UrlDecode(template.Element("thumbnail-url").Value), UriKind.RelativeOrAbsolute));
                    templatesInfo.Add(info);
                }));
            }
        }
        private void LoadTemplatesResults()
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                // The wait dialog is hidden whether or not loading succeeded.
                SetWaitDialogStatus("", false);
                if (error)
                {
                    MessageBox.Show(ResourceUtility.RetrieveResource("RightSignatureUnableToLoadTemplates"));
                    // On error, the control closes with true after the user dismisses the message.
                    CloseOutAction(true);
                    return;
                }
            }));
        }
		
		//Method for setting status text and showing/hiding status dialog
		private void SetWaitDialogStatus(string statusText, bool show)
		{
			txtWaitStatus.Text = statusText;
			waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
		}

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Without a selection, the click does nothing and the control stays open.
            if (lstTemplates.SelectedItems.Count == 0)
            {
                return;
            }
            var selectedItem = lstTemplates.SelectedItem as TemplateInfo;
            if (selectedItem != null)
            {
                selectedTemplateGuid = selectedItem.Guid;
                templateAction = ESignTemplateAction.Select;
                CloseOutAction(true);
            }
        }
        private void btnCreateTemplate_Click(object sender, RoutedEventArgs e)
        {
            templateAction = ESignTemplateAction.Create;
            CloseOutAction(true);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            templateAction = ESignTemplateAction.Cancel;
            // Cancel is the only action here that reports false to the host.
            CloseOutAction(false);
        }

        private void CloseUserControl(bool value)
        {
            // Raises the event only when a handler is attached.
            if (CloseOutAction != null)
            {
                CloseOutAction(value);
            }
        }

        /// <summary>
        /// Retrieves the title of the caption bar.
        /// </summary>
        public string Title
        {
            get
            {
                return ResourceUtility.RetrieveResource("RightSignatureTemplates");
            }
            // The title always comes from the resource, so assigned values are ignored.
            set { }
        }
    }

    public class TemplateInfo
    {
        public string Guid { get; set; }
        public string Name { get; set; }

        public ImageSource ThumbnailSource { get; set; }
    }
}
