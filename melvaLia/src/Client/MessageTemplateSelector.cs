/*
 * Chooses the display template for each system message in a WPF list by switching on the item's
 * MessageType. Seven templates are assigned from outside through properties, and one of them is
 * shared by several message types. Items that are not message models, and message types with no
 * matching case, get a new empty template.
 */
using System.Windows;
using System.Windows.Controls;
using weldeRel.Commands;
using weldeRel.GUI.Client;

namespace melvaLia.GUI.Client
{
    public class MessageTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MessageRetention { get; set; }
        public DataTemplate MessageUpdateAvailable{ get; set; }
        public DataTemplate MessageWorkflow { get; set; }
        public DataTemplate MessageAdvancedWorkflow { get; set; }
        public DataTemplate MessageUserMessage { get; set; }
        public DataTemplate MessageAlert { get; set; }
        public DataTemplate MessageNewWorkflow { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The `as` cast gives null for any item that is not a message model, and that item
            // skips the switch.
            var messageModel = item as AldenoSystemMessageModel;
            if(messageModel!=null) 
            {
                switch (messageModel.MessageType)
                {
                    case SystemMessageType.UpdateAvailable:
                        return this.MessageUpdateAvailable;
                    case SystemMessageType.RetentionAssignmentAlert:
                        return this.MessageRetention;
                    case SystemMessageType.WorkflowAvailable:
                        return this.MessageWorkflow;
                    case SystemMessageType.AdvancedWorkflowAvailable:
                        return this.MessageAdvancedWorkflow;
                    // These five message types all share the plain user-message template.
                    case SystemMessageType.UserMessage:
                    case SystemMessageType.RetainedDocRemoved:
                    case SystemMessageType.NewVersionFieldData:
                    case SystemMessageType.TrusteeRemovedForFolder:
                    case SystemMessageType.AdvancedWorkflowCanceled:
                         return this.MessageUserMessage;
                    case SystemMessageType.AccessRequestAccepted :
                        return this.MessageAlert;
                    case SystemMessageType.NewWorkflowNotification :
                        return this.MessageNewWorkflow;
                    default:
                        break;
                } 
            }
            // An item that matches no case gets a fresh empty DataTemplate instead of null, so it
            // is displayed with no content.
            return new DataTemplate();
        }
    }
}
