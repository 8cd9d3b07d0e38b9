/*
 * Runs a two-step flow inside a page using a login child control and a data child control, showing
 * one at a time. The item-and-docId constructor wires up both children's events, and on load a
 * stored Fishbowl password triggers an automatic login. A successful login passes the item, docId
 * and the login's connection to the data view. A failed login, or any close of the data view,
 * raises this control's CloseOutAction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Data;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlFishbowl : UserControl, IClosableInPageControl
    {
        IProfileEditable item;
        long docId;

        /// <summary>
        /// This constructor subscribes to no child events, so the login and data views can never
        /// advance or close this control.
        /// </summary>
        public UserControlFishbowl()
        {
            InitializeComponent();
        }

        public UserControlFishbowl(IProfileEditable item, long docId)
        {
            InitializeComponent();
            this.item = item;
            this.docId = docId;
            ucLogin.CloseOutAction += new Action<bool>(ucLogin_CloseOutAction);
            ucGetData.CloseOutAction += new Action<bool>(ucGetData_CloseOutAction);
            ucGetData.ChangeLogin += new Action(ucGetData_ChangeLogin); 
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(weldeRel.Settings.UserSettings.Instance.FishbowlPassword))
            {
                ucLogin.Login();
            }
        }

        void ucGetData_ChangeLogin()
        {
            ucLogin.ChangeLogin();
            ucGetData.Visibility = Visibility.Hidden;
            ucLogin.Visibility = Visibility.Visible;
        }

        void ucGetData_CloseOutAction(bool result)
        {
            // The data view's result is ignored, so closing from it always reports true.
            CloseOut(true);
        }

        void ucLogin_CloseOutAction(bool result)
        {
            if (result)
            {
                ucLogin.Visibility = Visibility.Hidden;
                ucGetData.Item = item;
                ucGetData.DocId = docId;
                // This is set before the data view becomes visible, so it receives the login
                // control's connection.
                ucGetData.Connection = ucLogin.Connection;
                ucGetData.Visibility = Visibility.Visible;
            }
            else
            {
                CloseOut(false);
            }
        }

        public event Action<bool> CloseOutAction;

        void CloseOut(bool result)
        {
            if (CloseOutAction != null)
                CloseOutAction.Invoke(result);
        }

        public Window CurentWindow
        {
            get;
            set;
        }

        public String Title
        {
            get
            {
                return weldeRel.Ext.StringExt.GetStringFromResource("FishbowlIntegration");
            }
            set { }
        }
    }
}
