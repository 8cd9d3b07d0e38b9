/*
 * A user control that hosts a browser and points it at a fixed signup page when loaded. Its close
 * button raises CloseOutAction with true for the subscribed host, and its Title is taken from a
 * resource key.
 */
using weldeRel.ComObject;
using web = System.Windows.Controls;
using weldeRel.Ext;
using weldeRel.GUI;
using System;
using System.Windows;
using System.Windows.Markup;

namespace melvaLia.GUI.Client.UserControls.RightSignature {
                    /// <summary>
                    /// Interaction logic for RightSignatureSignup.xaml
                    /// </summary>
                    public partial class RightSignatureSignup : System.Windows.Controls.UserControl, IClosableInPageControl {

                                                        public RightSignatureSignup() {
                                                                            InitializeComponent();
                                                        }

                                                        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
                                                                            // The address is written into the code, unlike the
                                                                            // learn-more control, which reads its address from
                                                                            // resources. Changing this page therefore needs a
                                                                            // code change.
                                                                            webSignup.Navigate(new Uri("http://ub.rightsignature.com/aldeno1/"));
                                                        }

                                                        private void btnClose_Click(object sender, RoutedEventArgs e) {
                                                                            this.CloseUserControl();
                                                        }

                                                        private void CloseUserControl() {
                                                                            // Without a subscriber the close request has no
                                                                            // effect.
                                                                            if (null != this.CloseOutAction) {
                                                                                                this.CloseOutAction.Invoke(true);
                                                                            }
                                                        }

                                                        /// <summary>
                                                        /// Handlers always receive true, since the close
                                                        /// button is the only path that raises the event.
                                                        /// </summary>
                                                        public event Action<bool> CloseOutAction;

                                                        public Window CurentWindow { get; set; }
                                                        /// <summary>
                                                        /// The text comes from RetrieveResource with the
                                                        /// class name as the key. The empty setter discards
                                                        /// assignments.
                                                        /// </summary>
                                                        public string Title {
                                                                            get {
                                                                                                return "RightSignatureSignup".RetrieveResource();
                                                                            }
                                                                            set {
                                                                            }
                                                        }
                    }

}
