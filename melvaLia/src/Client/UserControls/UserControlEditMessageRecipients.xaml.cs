/*
 * Edits the message text and recipient list held on a WorkflowActionModel; the alert editor embeds
 * it. Two collections drive the UI: _allUserGroups feeds the picker combo and _messageRecipients
 * the list of chosen recipients, and adding or removing a recipient moves a user from one to the
 * other. Entries with a negative UserID are placeholders: -1 is the "Select new recipient..."
 * prompt kept at index 0, and -3 stands for the user that started the workflow. Hosts call
 * SetMessageAndRecipients before LoadSendMessageRecipients so that stored ids are preselected, and
 * SaveSendMessageRecipients before GetMessageAndRecipients so that the XML matches the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlEditMessageRecipients.xaml
    /// </summary>
    public partial class UserControlEditMessageRecipients : UserControl, INotifyPropertyChanged
    {
        #region Public Properties

        /// <summary>
        /// Holds the message text and recipient ids this control reads and writes. The setter
        /// raises PropertyChanged only when a different instance is assigned.
        /// </summary>
        public WorkflowActionModel Action
        {
            get { return _action; }
            set
            {
                if (_action != value)
                {
                    _action = value;
                    Changed("Action");
                }
            }
        }

        /// <summary>
        /// Whether or not to show the workflow user - should be true unless used for alerts
        /// </summary>
        public bool ShowStartingWorkflowUser { get; set; }

        #endregion Public Properties

        #region Variables

        /// <summary>
        /// Starts with an Unknown-type action so that Action has a value before a host assigns one.
        /// </summary>
        private WorkflowActionModel _action = new WorkflowActionModel(WorkflowActionType.Unknown);
        /// <summary>
        /// Choices offered in the combo: the placeholders first, then the sorted users not yet
        /// chosen.
        /// </summary>
        private ObservableCollection<AldenoUserModel> _allUserGroups = new ObservableCollection<AldenoUserModel>();
        /// <summary>
        /// Chosen recipients in the order they were added; this order becomes the saved id order.
        /// </summary>
        private ObservableCollection<AldenoUserModel> _messageRecipients = new ObservableCollection<AldenoUserModel>();

        #endregion Variables

        #region Event Handler

        public virtual event PropertyChangedEventHandler PropertyChanged;

        #endregion Event Handler

        #region Constructors

        public UserControlEditMessageRecipients()
        {
            InitializeComponent();
            // Defaults to true. A host that wants the -3 entry hidden must clear it before
            // LoadSendMessageRecipients runs.
            ShowStartingWorkflowUser = true;

            DataContext = this;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Validates the info set and gets an error
        /// </summary>
        /// <param name="error">The error that occured</param>
        /// <returns>Whether it passes validation</returns>
        public bool IsInfoValid(out string error)
        {
            // error stays empty when validation passes. The message text is checked before the
            // recipients, and the first failure is returned.
            error = string.Empty;

            if (string.IsNullOrWhiteSpace(Action.SendMessageText))
            {
                error = "Please enter a message to be sent.";
                return false;
            }

            if (_messageRecipients.Count < 1)
            {
                error = "Please select at least one recipient.";
                return false;
            }

            return true;
        }

        private void AddMessageRecipient()
        {
            AddMessageRecipient(cmbSendMessageUsersGroups.SelectedItem as AldenoUserModel);
        }

        private void AddMessageRecipient(AldenoUserModel user)
        {
            if (user != null)
            {
                // Only real users (positive ids) and the -3 starting-user entry can be added; the
                // -1 prompt is ignored. The added entry leaves the combo list so it cannot be
                // chosen twice, and the combo goes back to the prompt at index 0.
                if (user.User.UserID > 0 || user.User.UserID == -3)
                {
                    _messageRecipients.Add(user);
                    _allUserGroups.Remove(user);
                    cmbSendMessageUsersGroups.SelectedIndex = 0;
                }
            }
        }

        private void RemoveMessageRecipient(AldenoUserModel user)
        {
            if (user != null)
            {
                // Returns the user to the choices, removes the first negative-id entry (normally
                // the prompt at index 0), sorts, then inserts a fresh prompt at index 0 so that
                // the prompt stays on top after sorting.
                _messageRecipients.Remove(user);
                _allUserGroups.Add(user);
                _allUserGroups.Remove(_allUserGroups.FirstOrDefault(u => u.User.UserID < 0));
                _allUserGroups.Sort();
                AddPromptUserInRecipientCombobox();
                cmbSendMessageUsersGroups.SelectedIndex = 0;
            }
        }

        private void AddPromptUserInRecipientCombobox()
        {
            // Prompt entry with UserID -1. AddMessageRecipient refuses it, so pressing add while
            // it is selected does nothing.
            _allUserGroups.Insert(0, new AldenoUserModel(new AldenoUser()
            {
                Name = "Select new recipient...",
                UserID = -1
            }));
        }

        private void AddStartingUserInRecipientCombobox()
        {
            // Starting-user entry with UserID -3. It is inserted before the prompt, so after both
            // inserts the prompt is at index 0 and this entry at index 1.
            _allUserGroups.Insert(0, new AldenoUserModel(new AldenoUser()
            {
                Name = StringExt.GetStringFromResource("WorkflowUserThatStartedWorkflowAssignPrompt"),
                UserID = -3
            }));
        }

        public void SaveSendMessageRecipients()
        {
            // Rebuilds the id list from the recipients on screen and replaces whatever ids Action
            // held. Stored ids that matched no loaded user are therefore dropped here.
            var recipientIds = new List<long>();

            foreach (var user in _messageRecipients)
            {
                recipientIds.Add(user.User.UserID);
            }

            Action.SendMessageRecipientIds = recipientIds;
        }

        public void LoadSendMessageRecipients()
        {
            using (var proxy = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    var users = new List<AldenoUser>(proxy.UserGetList(GetUserOptions.ActiveUsers, false));
                    foreach (var user in users)
                    {
                        _allUserGroups.Add(new AldenoUserModel(user));
                    }
                    // Users are sorted before the placeholders are inserted, so the placeholders
                    // stay at the top.
                    _allUserGroups.Sort();

                    if (ShowStartingWorkflowUser)
                    {
                        AddStartingUserInRecipientCombobox();
                    }
                    AddPromptUserInRecipientCombobox();

                    // Captured before the dispatch. These ids come from SetMessageAndRecipients or
                    // from Action as the host set it.
                    var existingRecipientIds = Action.SendMessageRecipientIds;

                    // Dispatcher.Invoke waits for the UI thread to bind both lists. Each stored id
                    // is then moved into the recipients through AddMessageRecipient; an id with no
                    // matching active user is skipped.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        cmbSendMessageUsersGroups.ItemsSource = _allUserGroups;
                        cmbSendMessageUsersGroups.SelectedIndex = 0;
                        itemsMessageRecipients.ItemsSource = _messageRecipients;

                        foreach (var userId in existingRecipientIds)
                        {
                            var user = _allUserGroups.FirstOrDefault(u => u.User.UserID == userId);
                            if (user != null)
                            {
                                AddMessageRecipient(user);
                            }
                        }
                    }));
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    // A missing endpoint is only logged, which leaves both lists unbound.
                    DebugLogger.WriteException(ex);
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    proxy.CloseOrAbort();
                }
            }
        }

        /// <summary>
        /// Returns all message recipients
        /// </summary>
        /// <returns>Message recipients</returns>
        public List<AldenoUserModel> GetAllMessageRecipients()
        {
            return _messageRecipients.ToList();
        }

        public XElement GetMessageAndRecipients()
        {
            // Reads Action's recipient ids, so SaveSendMessageRecipients must run first. Text "Hi"
            // with ids 5 and 12 gives
            // <MessageAndRecipients><Message>Hi</Message><Recipients>5,12</Recipients></MessageAndRecipients>.
            return new XElement("MessageAndRecipients",
                                new XElement("Message", Action.SendMessageText),
                                new XElement("Recipients", string.Join(",", Action.SendMessageRecipientIds.ConvertAll(i => i.ToString()))));
        }

        public void SetMessageAndRecipients(XElement xml)
        {
            // A null element leaves Action unchanged. The recipients text is split on commas with
            // empty entries dropped, so "5,,12" yields 5 and 12. An empty or whitespace value
            // keeps the ids Action already had, and a non-numeric entry makes long.Parse throw
            // FormatException.
            if (xml != null)
            {
                Action.SendMessageText = xml.ElementOrDummy("Message").Value;

                var strRecipients = xml.ElementOrDummy("Recipients").Value;
                if (!string.IsNullOrWhiteSpace(strRecipients))
                {
                    Action.SendMessageRecipientIds = new List<string>(strRecipients.Split(new [] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                                                     .ConvertAll(s => long.Parse(s));
                }
            }
        }

        #endregion Methods

        protected virtual void Changed(string propertyName)
        {
            // The handler is copied to a local before the null check, so a subscriber leaving
            // between the check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void btnAddUserRecipient_Click(object sender, RoutedEventArgs e)
        {
            AddMessageRecipient();
        }

        private void RecipientDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's DataContext is taken as the recipient. Anything that is not an
            // AldenoUserModel becomes null, which RemoveMessageRecipient ignores.
            var element = sender as FrameworkElement;
            if (element != null)
            {
                RemoveMessageRecipient(element.DataContext as AldenoUserModel);
            }
        }
    }
}
