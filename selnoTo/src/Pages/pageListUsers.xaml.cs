/*
 * Thin page around ucListUsers that exposes the active user, the selected users, the full user
 * list and a refresh, passing each call to the control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using weldeRel.GUI.Client;
using System.Windows;

namespace selnoTo.Pages
{
    /// <summary>
    /// Interaction logic for pageListUsers.xaml
    /// </summary>
    public partial class pageListUsers : Page
    {
        public pageListUsers()
        {
            InitializeComponent();
        }

        public AldenoUserModel GetActiveUser()
        {
            return ucListUsers.GetActiveUser();
        }

        public List<AldenoUserModel> GetSelectedUsers()
        {
            return ucListUsers.GetSelectedUsers();
        }

        public List<AldenoUserModel> GetUserList()
        {
            return ucListUsers.UserList;
        }

        public void RefreshUsers()
        {
            // BeginInvoke queues the refresh on the page's dispatcher and returns at once, so the
            // list updates later on that thread.
            this.Dispatcher.BeginInvoke(new Action(() => { ucListUsers.RefreshUsers(); }));
        }
    }
}
