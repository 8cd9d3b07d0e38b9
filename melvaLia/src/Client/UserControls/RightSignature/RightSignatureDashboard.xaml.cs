/*
 * A user control that hosts a browser and, once loaded, points it at a fixed dashboard page. The
 * close button raises CloseOutAction with true for whatever host has subscribed. The Title shown
 * for the control comes from a resource key.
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
                    /// Interaction logic for RightSignatureDashboard.xaml
                    /// </summary>
                    public partial class RightSignatureDashboard : System.Windows.Controls.UserControl, IClosableInPageControl {

                                                        public RightSignatureDashboard() {
                                                                            InitializeComponent();
                                                        }

                                                        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
                                                                            // Navigation starts only when the control has
                                                                            // loaded, not in the constructor. The query string
                                                                            // filters the view, and its %2C is a URL-encoded
                                                                            // comma joining two state values.
                                                                            webDashboard.Navigate(new Uri("https://rightsignature.com/dashboard#/dashboard/?object_type=documents&query=&state=completed%2Cpending&time=alltime&document_view=document&page=1"));
                                                        }

                                                        private void btnClose_Click(object sender, RoutedEventArgs e) {
                                                                            this.CloseUserControl();
                                                        }

                                                        private void CloseUserControl() {
                                                                            // With no subscriber the close request is dropped
                                                                            // and the control stays where it is.
                                                                            if (null != this.CloseOutAction) {
                                                                                                this.CloseOutAction.Invoke(true);
                                                                            }
                                                        }

                                                        /// <summary>
                                                        /// Handlers receive true on every close this control
                                                        /// raises, since the close button is its only caller.
                                                        /// </summary>
                                                        public event Action<bool> CloseOutAction;

                                                        public Window CurentWindow { get; set; }
                                                        /// <summary>
                                                        /// The getter looks the text up with
                                                        /// RetrieveResource, using the class name as the key.
                                                        /// The setter is empty, so assignments have no
                                                        /// effect.
                                                        /// </summary>
                                                        public string Title {
                                                                            get {
                                                                                                return "RightSignatureDashboard".RetrieveResource();
                                                                            }
                                                                            set {
                                                                            }
                                                        }
                    }

}
