using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Classes;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using GalaSoft.MvvmLight.Messaging;
using weldeRel.Ext;
using System;
using System.Windows;
using System.Windows.Controls;


namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlSystemMessagesViewer.xaml
    /// </summary>
    public partial class UserControlSystemMessagesViewer : UserControl
    {
        public ObservableCollection<AldenoSystemMessageModel> Messages { get; set; } = new ObservableCollection<AldenoSystemMessageModel>();

        //Message id's that have already been viewed in this session
        List<long> MessagesViewed = new List<long>();

        public UserControlSystemMessagesViewer()
        {
            this.InitializeComponent();
            // Items are bound to this collection instance, so Messages must be mutated in place
            // and never reassigned, or the list stops updating.
            messageList.ItemsSource = this.Messages;
            // Every add, remove or clear re-publishes the count, including the intermediate counts
            // during a multi-item update.
            Messages.CollectionChanged += Messages_CollectionChanged;

            //Receiving message to remove individual message
            Messenger.Default.Register<RemoveMessageMVVMMessage>(this, RemoveMessage);
            //Receiving message to add more messages
            Messenger.Default.Register<AddNewMessagesMVVMMessage>(this, AddNewMessages);
        }

        /// <summary>
        /// This will add the passed in messages if they dont already exist in the list and Update all viewers
        /// </summary>
        /// <param name="messages">New Messages</param>
        public void AddNewMessagesAllViewers(List<AldenoSystemMessage> messages)
        {
            // Each call wraps the messages in fresh models, so identity comparisons against the
            // displayed list never match; matching is by MessageID instead.
            AddNewMessagesAllViewers(messages.ConvertAll(m => new AldenoSystemMessageModel(m)));
        }

        /// <summary>
        /// This will add the messages that are not contained in existing
        /// </summary>
        /// <param name="newMessages">List of new messages</param>
        public void AddNewMessagesAllViewers(List<AldenoSystemMessageModel> newMessages)
        {
            // Set when anything is added or removed, so removals alone also signal new activity to
            // the tab bar.
            bool hasNewMessages = false;
            List<AldenoSystemMessageModel> messagesToAdd = new List<AldenoSystemMessageModel>();
            foreach (AldenoSystemMessageModel newMessage in newMessages)
            {
                //Only add if ID has not been viewed already in this session and is not already being displayed
                if (!(MessagesViewed.Exists(messageId => messageId == newMessage.MessageID) || Messages.FirstOrDefault(x => x.MessageID == newMessage.MessageID) != null))
                {
                    MessagesViewed.Add(newMessage.MessageID);
                    messagesToAdd.Add(newMessage);
                    hasNewMessages = true;
                }
            }

            //See if there are any existing realtime messages that are not currently returned from the server, so they should be removed
            List<AldenoSystemMessageModel> messagesToRemove = new List<AldenoSystemMessageModel>();
            foreach (AldenoSystemMessageModel existingMessage in Messages)
            {
                // Only realtime and retention messages are treated as server-driven; other types
                // stay displayed until dismissed even when absent from the server list.
                if (existingMessage.IsRealtimeMessage() || existingMessage.IsRetentionMessage())
                {
                    if (!newMessages.Exists(m => m.MessageID == existingMessage.MessageID))
                    {
                        messagesToRemove.Add(existingMessage);
                        // Forgetting the ID lets the same message show again if the server reports
                        // it later.
                        MessagesViewed.Remove(existingMessage.MessageID);
                        hasNewMessages = true;
                    }
                }
            }

            //Send out message to all windows to add and remove message
            Messenger.Default.Send<AddNewMessagesMVVMMessage>(new AddNewMessagesMVVMMessage(messagesToAdd, messagesToRemove));

            //Also sent out mvvm message so user controls in tab bar can turn blue if the page is not currently viewed
            if (hasNewMessages)
            {
                Messenger.Default.Send(new HasNewMessagesMVVMMessage(true));
            }
        }

        /// <summary>
        /// Receiving message to add and remove messages
        /// 
        /// This will actually add and remove messages from the view
        /// </summary>
        /// <param name="mvvmMsg"></param>
        private void AddNewMessages(AddNewMessagesMVVMMessage mvvmMsg)
        {
            // Removals are queued before additions so that, with both on the same dispatcher, an
            // old entry is gone before replacements arrive.
            if (mvvmMsg.OldMessages.Count > 0)
            {
                // Messages may arrive from a non-UI thread, and the bound collection must only be
                // changed on the dispatcher thread.
                this.Dispatcher.BeginInvoke(new Action<List<AldenoSystemMessageModel>>((messagesToRemove) =>
                {
                    // Remove uses the model's equality, so these instances must be the ones that
                    // are in Messages; the sender collected them from its own list.
                    messagesToRemove.ForEach(m => Messages.Remove(m));
                }), mvvmMsg.OldMessages);
            }
            if (mvvmMsg.MessagesToAdd.Count > 0)
            {
                this.Dispatcher.BeginInvoke(new Action<List<AldenoSystemMessageModel>>((messages) =>
                {
                    messages.ForEach(m => Messages.Add(m));
                }), mvvmMsg.MessagesToAdd);
            }
        }

        /// <summary>
        /// This will remove the passed in message and update all viewers
        /// </summary>
        /// <param name="message"></param>
        public void RemoveMessageAllViewers(AldenoSystemMessageModel message )
        {
            // Sends instead of removing directly, so every open viewer removes the message and
            // runs its follow-up action.
            RemoveMessageMVVMMessage mvvmMsg = new RemoveMessageMVVMMessage(message);
            Messenger.Default.Send(mvvmMsg);
        }

        /// <summary>
        /// Receiving message to remove individual message
        /// 
        /// This will actually remove the message from the view
        /// </summary>
        /// <param name="mvvmMsg"></param>
        private void RemoveMessage(RemoveMessageMVVMMessage mvvmMsg)
        {
            AldenoSystemMessageModel message = mvvmMsg.Message;
            // Deferred to the UI thread because it mutates the bound collection and executes UI
            // commands.
            Dispatcher.BeginInvoke(new Action(() => 
            {
                //String comparison will not work because the properties that differentiate likely are not updated, so we compare by id
                var existingMessage = Messages.FirstOrDefault(x => x.MessageID == message.MessageID);
                if (existingMessage != null)
                {
                    Messages.Remove(existingMessage);
                }
                //Remove the viewed id so if the message is received from the server again it will show up
                if (message.IsRealtimeMessage())
                {
                    // Only realtime IDs are released; other types stay in MessagesViewed and stay
                    // hidden for the rest of the session.
                    MessagesViewed.Remove(message.MessageID);
                }

                // Runs in every viewer that receives the message, so the server delete can be
                // requested once per open window.
                PerformAdditionalRemoveAction(message);
                //Close out the messages if there are no messages
                if (Messages.Count < 1)
                {
                    aldenoCommands.ShowHideSystemMessages.Execute(false, this);
                }
            }));
        }

        /// <summary>
        /// Some messages need to perform additional actions when they are removed, these are best handled here
        /// </summary>
        /// <param name="message"></param>
        private void PerformAdditionalRemoveAction(AldenoSystemMessageModel message)
        {
            // Types without a case need no server-side cleanup, and removing them only affects
            // this session.
            switch (message.MessageType)
            {
                case SystemMessageType.AccessRequestAccepted:
                    //Delete the SystemMessage on the server for this message so when the cache is cleared it will not come back
                    message.DeleteOnServer();
                    break;
                case SystemMessageType.TrusteeRemovedForFolder:
                    //Delete the SystemMessage on the server for this message so when the cache is cleared it will not come back
                    message.DeleteOnServer();
                    break;
                case SystemMessageType.NewWorkflowNotification:
                    //Delete the SystemMessage on the server for this message so when the cache is cleared it will not come back
                    message.DeleteOnServer();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This will clear all messages and clear viewed ID's so new messages from the server will be displayed
        /// </summary>
        public void ClearMessages()
        {
            // Clearing the viewed IDs lets the next server poll show every message again.
            MessagesViewed.Clear();
            Messages.Clear();
        }

        private void Messages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            aldenoCommands.UpdateSystemMessageCount.Execute(Messages.Count, this);
        }

        private void UserControlSystemMessageView_MessageClick(object sender)
        {
            var message = (sender as UserControlSystemMessageView).DataContext as AldenoSystemMessageModel;
            if(message != null) 
            {
                bool removeMessage = false;
                // Only cases that set removeMessage dismiss the message on click; the other cases
                // leave it in the list.
                switch (message.MessageType)
                {
                    case SystemMessageType.RetentionAssignmentAlert:
                        // The panel is closed before the permission check, so it closes even if
                        // the user is then refused.
                        aldenoCommands.ShowHideSystemMessages.Execute(false, this);
                        //Server permission will also be check...but this provides better user experience
                        if (AldenoUser.Current.EffectivePermissions.CanAdminRetentionItems)
                        {
                            aldenoCommands.HandleRetentionItems.Execute(null, this);
                        }
                        else
                        {
                            MessageBox.Show(StringExt.GetStringFromResource("NoRetentionPermission"));
                        }
                        // The message is dismissed even when the user lacked permission and
                        // nothing was handled.
                        removeMessage = true;
                        break;
                    case SystemMessageType.WorkflowAvailable:
                        aldenoCommands.HandleWorkflowItems.Execute(null, this);
                        removeMessage = true;

                        //Leaving the HandleWorkflowItems and closing the system msg bar opens up the documents tab
                        aldenoCommands.ShowHideSystemMessages.Execute(false, this);
                        break;
                    case SystemMessageType.AdvancedWorkflowAvailable:
                        aldenoCommands.HandleAdvancedWorkflowItems.Execute(null, this);
                        removeMessage = true;

                        //Leaving the HandleWorkflowItems and closing the system msg bar opens up the documents tab
                        aldenoCommands.ShowHideSystemMessages.Execute(false, this);
                        break;
                    case SystemMessageType.TrusteeRemovedForFolder:
                        //This is automatically updated when trustees are refreshed upstream
                        break;
                    case SystemMessageType.AccessRequestAccepted:
                        // Not removed here; the message stays until the user closes it, and its
                        // server delete runs only then.
                        aldenoCommands.NavigateToDoc.Execute(message.GetAlertDocId(), this);
                        aldenoCommands.ShowHideSystemMessages.Execute(false, this);
                        break;
                    case SystemMessageType.NewWorkflowNotification:
                        aldenoCommands.GoToAutomatedWorkflowInstance.Execute(message.GetAlertDocId(), this);
                        aldenoCommands.ShowHideSystemMessages.Execute(false, this);
                        break;
                    default:
                        break;
                }

                if (removeMessage)
                {
                    RemoveMessageAllViewers(message);
                }
            }
        }

        private void UserControlSystemMessageView_MessageClose(object sender)
        {
            var message = (sender as UserControlSystemMessageView).DataContext as AldenoSystemMessageModel;
            if (message != null)
            {
                RemoveMessageAllViewers(message);                
            }
        }

        private void imgClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //Send close message
            aldenoCommands.ShowHideSystemMessages.Execute(false, this);
        }
    }
}
