/*
 * Plain carriers for events about system messages and the messages panel. Each class stores the
 * values given to its constructor in public settable properties and has no behaviour of its own.
 */
using System.Collections.Generic;
using weldeRel.GUI.Client;

namespace melvaLia.GUI.Client
{
	public class RemoveMessageMVVMMessage
	{
		public RemoveMessageMVVMMessage(AldenoSystemMessageModel message)
		{
			this.Message = message;
		}

		public AldenoSystemMessageModel Message { get; set; }
	}

	public class AddNewMessagesMVVMMessage
	{
		/// <summary>
		/// Both lists are stored by reference, not copied, so later changes to them by the sender
		/// show through.
		/// </summary>
		public AddNewMessagesMVVMMessage(List<AldenoSystemMessageModel> messagesToAdd, List<AldenoSystemMessageModel> oldMessages)
		{
			this.MessagesToAdd = messagesToAdd;
			this.OldMessages = oldMessages;
		}

		public List<AldenoSystemMessageModel> MessagesToAdd { get; set; }
		public List<AldenoSystemMessageModel> OldMessages { get; set; }
	}

	public class HasNewMessagesMVVMMessage
	{
		public HasNewMessagesMVVMMessage(bool hasNewMessages)
		{
			this.HasNewMessages = hasNewMessages;
		}

		public bool HasNewMessages { get; set; }
	}

	public class SystemMessagesPanelStateChanged
	{
		public SystemMessagesPanelStateChanged(bool isOpened)
		{
			this.IsOpened = isOpened;
		}

		public bool IsOpened { get; set; }
	}
}
