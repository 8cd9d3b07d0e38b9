/*
 * A user control that shows a browser page whose address is read from resources when the control
 * loads. After each navigation it puts the hosted browser into silent mode. SetSilent reaches the
 * underlying COM browser object through the current document and sets its Silent property by late
 * binding. The close button calls CallClosing, which raises CloseOutAction with true for the
 * subscribed host, and Title comes from a resource key.
 */
using weldeRel.ComObject;
using web = System.Windows.Controls;
using weldeRel.Ext;
using weldeRel.GUI;
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;

namespace melvaLia.GUI.Client.UserControls.RightSignature {
                    /// <summary>
                    /// Interaction logic for RightSignatureLearnMore.xaml
                    /// </summary>
                    public partial class RightSignatureLearnMore : System.Windows.Controls.UserControl, IClosableInPageControl {

                                                        public RightSignatureLearnMore() {
                                                                            InitializeComponent();
                                                        }

                                                        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
                                                                            // The address is not written in code. It comes from
                                                                            // GetStringFromResource under the key
                                                                            // RSLearnMoreUrl, so changing the page means
                                                                            // changing that resource.
                                                                            string learnUrl = "RSLearnMoreUrl".GetStringFromResource();
                                                                            // The Uri constructor throws if the resource text is
                                                                            // null or not a valid absolute address, and that
                                                                            // exception escapes the Loaded handler.
                                                                            webLearnMore.Navigate(new Uri(learnUrl));
                                                        }

                                                        private void btnClose_Click(object sender, RoutedEventArgs e) {
                                                                            CallClosing(true);
                                                        }


                                                        /// <summary>
                                                        /// Static helper that works on any WebBrowser passed
                                                        /// in, not only this control's. A null browser is
                                                        /// rejected at once. A browser with no document yet,
                                                        /// or one whose document is not an
                                                        /// IOleServiceProvider, is left unchanged without
                                                        /// error.
                                                        /// </summary>
                                                        public static void SetSilent(WebBrowser browser, bool silent) {
                                                                            if (browser == null) {
                                                                                                throw new ArgumentNullException("browser");
                                                                            }

                                                                            // get an IWebBrowser2 from the document
                                                                            IOleServiceProvider sp = browser.Document as IOleServiceProvider;
                                                                            if (sp != null) {
                                                                                                Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                                                                                                Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");

                                                                                                object webBrowser;
                                                                                                // Asks the document's service provider for the
                                                                                                // service named by the first GUID, requesting the
                                                                                                // interface named by the second. The result comes
                                                                                                // back as a plain object through the out parameter.
                                                                                                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                                                                                                // If no object comes back there is nothing to set,
                                                                                                // so the method simply returns.
                                                                                                if (null != webBrowser) {
                                                                                                                    // The object is used through late binding, so
                                                                                                                    // PutDispProperty performs a COM property put of
                                                                                                                    // Silent. A silent browser does not show its dialog
                                                                                                                    // boxes.
                                                                                                                    webBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });
                                                                                                }
                                                                            }
                                                        }

                                                        public event Action<bool> CloseOutAction;

                                                        /// <summary>
                                                        /// Single exit path for closing. Without any
                                                        /// subscriber the request is ignored.
                                                        /// </summary>
                                                        private void CallClosing(bool result) {
                                                                            if (CloseOutAction != null) {
                                                                                                CloseOutAction.Invoke(result);
                                                                            }
                                                        }

                                                        public Window CurentWindow { get; set; }
                                                        /// <summary>
                                                        /// Looked up with RetrieveResource under the class
                                                        /// name. The empty setter ignores any assigned value.
                                                        /// </summary>
                                                        public string Title {
                                                                            get {
                                                                                                return "RightSignatureLearnMore".RetrieveResource();
                                                                            }
                                                                            set {
                                                                            }
                                                        }

                                                        /// <summary>
                                                        /// The silent flag is set after every completed
                                                        /// navigation, because SetSilent needs the browser's
                                                        /// document, which exists only once a page has been
                                                        /// loaded. Each later navigation applies it again.
                                                        /// </summary>
                                                        private void webLearnMore_Navigated_1(object sender, System.Windows.Navigation.NavigationEventArgs e) {
                                                                            SetSilent(webLearnMore, true);
                                                        }
                    }

}
