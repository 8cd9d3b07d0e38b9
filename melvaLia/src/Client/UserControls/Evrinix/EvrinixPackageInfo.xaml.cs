/*
 * Collects the fields for a new Evrinix package and, on OK, builds it with every file in Files
 * attached, stores it in selectedPackage and raises CloseOutAction(true). On load it fills the
 * credentials, billing org and state lists from the EvrinixSettings singleton. The state handler
 * refills the county list, and the org handler switches the billing org, clears the counties and
 * reloads the states. The OK path validates through the shared IsValid flag, which btnOK_Click
 * resets before the checks and which only the first empty field clears. Accepted input is written
 * back into EvrinixSettings and saved, so the next opening starts from the same credentials, state
 * and, if allowed, county.
 */
using weldeRel.Classes.Ext;
using weldeRel.Data;
using weldeRel.Data.Evrinix;
using weldeRel.GUI;
using weldeRel.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

// ReSharper disable once CheckNamespace
namespace melvaLia.GUI.Client.UserControls.Evrinix
{
    public partial class EvrinixPackageInfo : IClosableInPageControl
    {
        private List<AldenoFile> _files;
        public List<AldenoFile> Files
        {
            get { return this._files; }
            set
            {
                // The same reference is a no-op with no notification; otherwise "Files" is
                // announced through Changed.
                if (this._files == value) return;
                this._files = value;
                this.Changed("Files");
            }
        }

        /// <summary>
        /// Set only by a successful OK, just before CloseOutAction(true).
        /// </summary>
        public EvrinixPackage selectedPackage { get; set; }
        /// <summary>
        /// Shared by btnOK_Click and the three ValidateFieldNotEmpty overloads; each overload shows
        /// its message only while this is still true.
        /// </summary>
        private Boolean IsValid = true;
        public EvrinixPackageInfo(List<AldenoFile> aldenoFiles)
        {
            this.InitializeComponent();
            this.Files = aldenoFiles;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Credentials come from saved settings, so values stored by an earlier OK or county
            // reload prefill the fields.
            txtUserName.Text = EvrinixSettings.Instance.UserName;
            txtPassword.Password = EvrinixSettings.Instance.Password;
            this.LoadOrgInfo();
            this.LoadStateInfo();
        }

        private void LoadOrgInfo()
        {
            cbxOrgInfo.Items.Clear();
            // With no billing orgs in settings the combo stays empty and nothing is selected.
            if (EvrinixSettings.Instance.EvrinixBillingOrgs != null)
            {
                cbxOrgInfo.Items.AddRange(EvrinixSettings.Instance.EvrinixBillingOrgs.ToArray());
                cbxOrgInfo.SelectedItem = EvrinixSettings.Instance.CurrentSIFO;
            }
            
        }

        private void LoadStateInfo()
        {
            cbxState.Items.Clear();
            cbxState.Items.AddRange(EvrinixSettings.Instance.PublishStates().ToArray());
            // Without a current org no state is preselected.
            if (EvrinixSettings.Instance.CurrentSIFO != null)
            {
                if (!String.IsNullOrEmpty(EvrinixSettings.Instance.CurrentSIFO.DefaultState))
                {
                    cbxState.SelectedItem = EvrinixSettings.Instance.CurrentSIFO.DefaultState;
                }
                else
                {
                    // An org with no default state falls back to the first state in the list.
                    cbxState.SelectedIndex = 0;
                }
            }

            
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            CloseOutAction(false);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Reset so a failed earlier click does not block this one.
            IsValid = true;
            ValidateFieldNotEmpty(txtPackageName, lblPackageName);
            ValidateFieldNotEmpty(txtUserName, lblUserName);
            ValidateFieldNotEmpty(txtPassword, lblPassword);
            ValidateFieldNotEmpty(cbxState, lblState);
            ValidateFieldNotEmpty(cbxCounty, lblCounty);
            // Read before the IsValid check; "as string" gives null for a missing or non-string
            // selection.
            String county = cbxCounty.SelectedItem as string;
            String state = cbxState.SelectedItem as string;
            if (IsValid)
            {
                // EvriNixID is the current tick count in hexadecimal. RecipientID and TownshipID
                // get the same FIPS code from the chosen county and state.
                var package = new EvrinixPackage
                {
                    EvriNixID = DateTime.Now.Ticks.ToString("X"),
                    PackageName = txtPackageName.Text,
                    RecipientID = EvrinixSettings.Instance.GetFipsCode(county, state),
                    SubmitterID = EvrinixSettings.Instance.CurrentSIFO.SubmitterID,
                    TownshipID = EvrinixSettings.Instance.GetFipsCode(county, state),
                    UserName = txtUserName.Text,
                    Password = txtPassword.Password,
                    UID = AldenoUser.Current.UserID
                };
                EvrinixSettings.Instance.CurrentSIFO.DefaultState = cbxState.SelectedItem as string;
                // The county is remembered only when the server setting allows default counties;
                // otherwise any stored default is wiped to empty.
                if (ServerSettings.Instance.AllowEvrinixDefaultCounties)
                {
                    EvrinixSettings.Instance.CurrentSIFO.DefaultCountie = cbxCounty.SelectedItem as string;
                }
                else
                {
                    EvrinixSettings.Instance.CurrentSIFO.DefaultCountie = string.Empty;
                }
                EvrinixSettings.Instance.Password = package.Password;
                EvrinixSettings.Instance.UserName = package.UserName;
                // Each file in Files is added to the package in list order before the settings are
                // saved.
                Files.ForEach(package.AddDocument);
                EvrinixSettings.Instance.Save();
                selectedPackage = package;
                CloseOutAction(true);
            }
            else
            {
                // Shown in addition to the specific message from the first failing check.
                MessageBox.Show("One of the required fields is missing.");
            }
        }

        private void cbxState_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateCountyDisplayInfo();
        }

        private void UpdateCountyDisplayInfo()
        {
            cbxCounty.Items.Clear();
            // Clearing the selection first keeps a county from the previous state from staying
            // selected.
            cbxCounty.SelectedItem = null;
            // The list depends on the selected state; with no state selected, PublishCountys
            // receives null.
            cbxCounty.Items.AddRange(EvrinixSettings.Instance.PublishCountys(cbxState.SelectedItem as String).ToArray());
            var sCountie = EvrinixSettings.Instance.CurrentSIFO != null ? EvrinixSettings.Instance.CurrentSIFO.DefaultCountie : null;
            // Preselects the saved county only if defaults are allowed, one is saved, and it
            // appears in the new list, so a county missing from this state's list is never
            // selected.
            if (ServerSettings.Instance.AllowEvrinixDefaultCounties && !String.IsNullOrEmpty(sCountie) && cbxCounty.Items.Contains(sCountie))
            {
                cbxCounty.SelectedItem = sCountie;
            }

        }

        private void ReloadCounties_Click(object sender, EventArgs e)
        {
            UpdateCountyInfo();
        }

        private void UpdateCountyInfo()
        {
            // Trimmed credentials are stored in settings before UpdateCounties(true) runs.
            EvrinixSettings.Instance.UserName = txtUserName.Text.Trim();
            EvrinixSettings.Instance.Password = txtPassword.Password.Trim();
            EvrinixSettings.UpdateCountiReturns update = EvrinixSettings.Instance.UpdateCounties(true);
            // Org and state lists are rebuilt from whatever the update left in settings, even when
            // it failed.
            LoadOrgInfo();
            LoadStateInfo();
            if(!EvrinixSettings.Instance.isLogedIn)
            {
                // Only NoNet is reported as a connection problem; every other result with
                // isLogedIn false is shown as an authentication failure.
                if(update== EvrinixSettings.UpdateCountiReturns.NoNet)
                {
                    MessageBox.Show("A connection to Evrinix could not be found. Please check your Internet connection and try again.", "sybeLix");
                }
                else
                {
                    MessageBox.Show("You failed to authenticate to Evrinix check your username and password.", "sybeLix");
                }
            }
        }

        private void cbxOrgInfo_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedItem = cbxOrgInfo.SelectedItem as EvriNixInfo;
            if (selectedItem != null)
            {
                // The org is set by its DisplayName. Counties are cleared and states reloaded so
                // no county from the previous selection stays listed.
                EvrinixSettings.Instance.SetBillingOrg(selectedItem.DisplayName);
                cbxCounty.Items.Clear();
                LoadStateInfo();
            }
        }

        #region IClosableControl methods

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check; OK passes true,
        /// cancel passes false.
        /// </summary>
        public event Action<bool> CloseOutAction = b => { };

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "Evrinix Package"; }
            // Assignments are ignored; the title is fixed.
            set { }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void Changed(string propertyName)
        {
            // Raises PropertyChanged only when a handler is attached.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Each overload reports only the first empty field and then clears IsValid. The label text
        /// is trimmed and trailing colons removed, so a label "State:" is named "State" in the
        /// message.
        /// </summary>
        private void ValidateFieldNotEmpty(ComboBox comboBox, Label label)
        {
            // A non-string item counts as empty, just like no selection or an empty string.
            if (String.IsNullOrEmpty(comboBox.SelectedItem as String) && IsValid)
            {
                MessageBox.Show(String.Format("The field {0} can not be empty.", (label.Content as String).Trim().TrimEnd(new [] {':'})), "Error");
                IsValid = false;
            }
        }

        private void ValidateFieldNotEmpty(TextBox textBox, Label label)
        {
            // Text is checked untrimmed, so a field holding only spaces passes.
            if (String.IsNullOrEmpty(textBox.Text) && IsValid)
            {
                MessageBox.Show(String.Format("The field {0} can not be empty.", (label.Content as String).Trim().TrimEnd(new[] { ':' })), "Error");
                IsValid = false;
            }
        }

        private void ValidateFieldNotEmpty(PasswordBox passwordBox, Label label)
        {
            if (String.IsNullOrEmpty(passwordBox.Password) && IsValid)
            {
                MessageBox.Show(String.Format("The field {0} can not be empty.", (label.Content as String).Trim().TrimEnd(new[] { ':' })), "Error");
                IsValid = false;
            }
        }

    }
}
