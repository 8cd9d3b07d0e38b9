/*
 * Lets the user edit their personal settings on a working copy and commit them only when they
 * confirm. The constructor copies every value from the shared UserSettings instance into the
 * private Settings object. On Loaded, PopulateFromSettings pushes those values into the controls
 * and builds the system-message checkboxes. OK runs SaveToSettings, which copies the controls
 * back, writes the copy into the shared instance and saves it to the server and disk; Cancel skips
 * that step. Both buttons finish through CallClosing, which tells the host whether the edit was
 * accepted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Settings;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlEditUserSettings.xaml
    /// </summary>
    public partial class UserControlEditUserSettings : UserControl, INotifyPropertyChanged, IClosableInPageControl
    {
        /// <summary>
        /// Working copy that every handler reads and writes; the shared instance changes only
        /// inside SaveToSettings, so Cancel leaves it untouched.
        /// </summary>
        UserSettings Settings = new UserSettings();

        public UserControlEditUserSettings()
        {
            InitializeComponent();
            // Taken at construction, so the copy holds the values as they were when the control
            // was created, not when it is shown.
            Settings.UpdateSettings(UserSettings.Instance.GetAllSettings());
        }

        private void PopulateFromSettings()
        {
            // Any LeftClickAction other than CheckOut selects the read-only radio button.
            if (Settings.LeftClickAction == UserFileLeftClickAction.CheckOut)
                rdbOpenActionCheckOut.IsChecked = true;
            else
                rdbOpenActionReadOnly.IsChecked = true;

            txtAutoCompleteSearchEntries.Value = Settings.MaxAutoCompleteEntries;

            // The check-in prompt can only be edited when the server's versioning key is enabled;
            // its checked state is still loaded further down.
            chkCheckInPrompt.IsEnabled = ServerSettings.Instance.KeyEnabledVersioning;

            chkDisplayTemplatePreview.IsChecked = Settings.ShowTemplatePreviewOnApply;
            chkPromptApplyTemplateOnNew.IsChecked = Settings.AskApplyTemplateOnNewDrawer;
            chkShowApplyTemplateOnNew.IsChecked = Settings.ApplyTemplateOnNewDrawer;
            chkPromptCheckOut.IsChecked = Settings.ShowCheckOutReminder;
            chkEditProfileOnFinishDocument.IsChecked = Settings.ShowEditProfilePrompt;
            chkPromptCheckInReleasedFiles.IsChecked = Settings.ShowCheckInReleasedFilesPrompt;
            chkCheckInReleasedFiles.IsChecked = Settings.CheckInReleasedFiles;
            chkShowGrayFolders.IsChecked = Settings.ShowGrayFolders;
            chkRememberLastStorePath.IsChecked = Settings.RememberLastStoredArea;
            chkExpandFirstDrawerResult.IsChecked = Settings.AutoExpandDrawerSearchResult;
            chkAutoApplyParentProfileResult.IsChecked = Settings.AutoApplyParentProfile;
            chkAutomaticMelreRaLogin.IsChecked = Settings.MelreRaAutoLogin;
            chkMelreRaSilentFileUpload.IsChecked = Settings.MelreRaSilentFileUpload;
            chkSearchIncludeMetaData.IsChecked = Settings.SearchMetaDataDefault;
            cmbBoxSearchSelect.SelectedIndex = (int)Settings.SearchPreference;
            txtMelreRaLoginRememberHours.Value = Settings.MelreRaRetainLoginHours;

            var melreRaLoginStyle = GetMelreRaRetainLoginStyle();
            // A stored style that is neither Indefinitely nor Hours leaves both radio buttons in
            // their XAML default state.
            if (melreRaLoginStyle == AldenoMelreRaRetainLoginStyle.Indefinitely)
                radMelreRaRetailLoginStyleIndefinitely.IsChecked = true;
            else if (melreRaLoginStyle == AldenoMelreRaRetainLoginStyle.Hours)
                radMelreRaRetailLoginStyleHours.IsChecked = true;

            if (Settings.ShowCheckInFilePrompt)
                chkCheckInPrompt.IsChecked = true;
            else
                chkCheckInPrompt.IsChecked = false;


            //Load system message subscribed options
            LoadSystemMessageSubscriptions();

        }

        private void SaveToSettings()
        {
            // Unlike the other boolean settings, this one is chosen by a radio pair, so anything
            // but CheckOut saves as OpenReadOnly.
            Settings.LeftClickAction = rdbOpenActionCheckOut.IsChecked.GetValueOrDefault() ? UserFileLeftClickAction.CheckOut : UserFileLeftClickAction.OpenReadOnly;
            Settings.MaxAutoCompleteEntries = (int)txtAutoCompleteSearchEntries.Value;

            Settings.ShowTemplatePreviewOnApply = chkDisplayTemplatePreview.IsChecked.GetValueOrDefault();
            Settings.AskApplyTemplateOnNewDrawer = chkPromptApplyTemplateOnNew.IsChecked.GetValueOrDefault();
            Settings.ApplyTemplateOnNewDrawer = chkShowApplyTemplateOnNew.IsChecked.GetValueOrDefault();
            Settings.ShowCheckOutReminder = chkPromptCheckOut.IsChecked.GetValueOrDefault();
            Settings.ShowEditProfilePrompt = chkEditProfileOnFinishDocument.IsChecked.GetValueOrDefault();
            Settings.ShowCheckInReleasedFilesPrompt = chkPromptCheckInReleasedFiles.IsChecked.GetValueOrDefault();
            Settings.CheckInReleasedFiles = chkCheckInReleasedFiles.IsChecked.GetValueOrDefault();
            Settings.ShowGrayFolders = chkShowGrayFolders.IsChecked.GetValueOrDefault();
            Settings.RememberLastStoredArea = chkRememberLastStorePath.IsChecked.GetValueOrDefault();
            Settings.AutoExpandDrawerSearchResult = chkExpandFirstDrawerResult.IsChecked.GetValueOrDefault();
            Settings.AutoApplyParentProfile = chkAutoApplyParentProfileResult.IsChecked.GetValueOrDefault();
            Settings.MelreRaAutoLogin = chkAutomaticMelreRaLogin.IsChecked.GetValueOrDefault();
            Settings.MelreRaSilentFileUpload = chkMelreRaSilentFileUpload.IsChecked.GetValueOrDefault();
            // Defaults to true, unlike every other checkbox here, so an undetermined state saves
            // as searching metadata.
            Settings.SearchMetaDataDefault = chkSearchIncludeMetaData.IsChecked.GetValueOrDefault(true);
            Settings.SearchPreference = (UserSearchPreference)cmbBoxSearchSelect.SelectedIndex;

            // If neither radio button is checked, the style keeps the value the copy already had.
            if (radMelreRaRetailLoginStyleIndefinitely.IsChecked.GetValueOrDefault())
                Settings.MelreRaRetainLoginStyle = (long)AldenoMelreRaRetainLoginStyle.Indefinitely;
            else if (radMelreRaRetailLoginStyleHours.IsChecked.GetValueOrDefault())
                Settings.MelreRaRetainLoginStyle = (long)AldenoMelreRaRetainLoginStyle.Hours;

            // The hours go through text: a value of 12 becomes "12" and is stored as 12, while any
            // text long.TryParse rejects stores 0.
            long longValue = 0;
            long.TryParse(txtMelreRaLoginRememberHours.Value.ToString(), out longValue);
            Settings.MelreRaRetainLoginHours = longValue;

            // Both branches store CheckInFileAsNewVersion as false; only ShowCheckInFilePrompt
            // follows the checkbox.
            if (chkCheckInPrompt.IsChecked.GetValueOrDefault())
            {
                this.Settings.CheckInFileAsNewVersion = false;
                this.Settings.ShowCheckInFilePrompt = true;
            }
            else
            {
                this.Settings.CheckInFileAsNewVersion = false;
                this.Settings.ShowCheckInFilePrompt = false;
            }

            // The shared instance is updated first so that both saves below write the edited
            // values.
            UserSettings.Instance.UpdateSettings(Settings.GetAllSettings());
            UserSettings.Instance.SaveSettingsToServer();
            UserSettings.Instance.SaveSettingsToDisk();
        }

        /// <summary>
        /// Stored as a long, narrowed to int and then to the enum; if the conversion throws,
        /// Indefinitely is returned.
        /// </summary>
        private AldenoMelreRaRetainLoginStyle GetMelreRaRetainLoginStyle()
        {
            try
            {
                return (AldenoMelreRaRetainLoginStyle)(int)Settings.MelreRaRetainLoginStyle;
            }
            catch
            {
                return AldenoMelreRaRetainLoginStyle.Indefinitely;
            }
        }

        private void LoadSystemMessageSubscriptions()
        {
            //Using a Tuple list rather than a dictionary, because I need to control the order the options appear
            var systemMessageNameLookups = new List<Tuple<int, string>>();
            // Each entry pairs a SystemMessageType code with a resource key for its label; list
            // order sets the order of the checkboxes.
            systemMessageNameLookups.Add(Tuple.Create(1, "SystemMessageDisplayTextRetentionItems"));
            systemMessageNameLookups.Add(Tuple.Create(2, "SystemMessageDisplayTextUpdateAvailable"));
            systemMessageNameLookups.Add(Tuple.Create(8, "SystemMessageDisplayTextIndexerStopped"));
            systemMessageNameLookups.Add(Tuple.Create(9, "SystemMessageDisplayTextOcrStopped"));
            systemMessageNameLookups.Add(Tuple.Create(10, "SystemMessageDisplayTextBackupStopped"));

            foreach (var systemMessageTuple in systemMessageNameLookups)
            {
                // The message type goes in Tag so chkBox_Click can find which subscription to
                // change, and IsChecked reflects whether the working copy already subscribes.
                var checkBox = new CheckBox()
                {
                    Content = StringExt.GetStringFromResource(systemMessageTuple.Item2),
                    Tag = (SystemMessageType)systemMessageTuple.Item1,
                    IsChecked = Settings.SubscribedSystemMessages.Contains((SystemMessageType)systemMessageTuple.Item1)
                };

                pnlSystemMessages.Children.Add(checkBox);
                // Every generated checkbox shares one handler, which tells them apart by Tag.
                checkBox.Click += chkBox_Click;
            }
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Filling the controls here rather than in the constructor means the XAML controls are
            // fully created before they are set.
            PopulateFromSettings();
        }

        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Nothing is saved, so the shared settings keep their earlier values.
            CallClosing(false);
        }

        private void OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SaveToSettings();
            CallClosing(true);
        }

        private void chkBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only checkboxes built in LoadSystemMessageSubscriptions use this handler, so Tag
            // always holds a SystemMessageType.
            var messageType = (SystemMessageType)((CheckBox)sender).Tag;
            var list = Settings.SubscribedSystemMessages;

            if (((CheckBox)sender).IsChecked.GetValueOrDefault())
                list.Add(messageType);
            else
                list.Remove(messageType);

            // The changed list is assigned back so the property setter runs rather than relying on
            // the list being shared by reference.
            Settings.SubscribedSystemMessages = list;
        }

        private void chkPromptApplyTemplateOnNew_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // While "prompt" is checked the automatic-apply box is disabled, and every click
            // clears it, so the two options are not saved as both true from this control.
            chkShowApplyTemplateOnNew.IsEnabled = chkPromptApplyTemplateOnNew.IsChecked.GetValueOrDefault() ? false : true;
            chkShowApplyTemplateOnNew.IsChecked = false;
        }

        private void XamNumericEditor_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            (sender as Infragistics.Windows.Editors.XamNumericEditor).SelectAll();
        }

        public delegate void DialogClosingDelegate();
        public event Action<bool> CloseOutAction;
        public event DialogClosingDelegate DialogClosing;
        /// <summary>
        /// DialogClosing fires first, then CloseOutAction gets true after OK (settings already
        /// saved) or false after Cancel.
        /// </summary>
        private void CallClosing(bool result)
        {
            if (DialogClosing != null)
                DialogClosing();
            if (CloseOutAction != null)
                CloseOutAction(result);
        }

        public System.Windows.Window CurentWindow { get; set; }
        public string Title
        {
            get
            {
                // The title always comes from the EditUserSettings resource; the setter below
                // ignores assigned values.
                return StringExt.GetStringFromResource("EditUserSettings");
            }
            set { }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void Changed(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
