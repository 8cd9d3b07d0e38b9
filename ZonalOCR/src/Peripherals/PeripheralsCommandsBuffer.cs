/*
 * Lazily created single queue for commands that arrive before the user is logged in.
 * SendBufferToOcr drains it in arrival order and publishes each command through the default
 * messenger as a PeripheralsCommandReceived message.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using ZonalOCR.Messaging;

namespace ZonalOCR.Peripherals
{
    public class PeripheralsCommandsBuffer
    {
        private static PeripheralsCommandsBuffer instance;
        private Queue<PeripheralsCommand> commandsQueue = new Queue<PeripheralsCommand>();

        private PeripheralsCommandsBuffer()
        {
        }

        public static PeripheralsCommandsBuffer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PeripheralsCommandsBuffer();
                }
                return instance;
            }
        }

        public bool IsEmpty
        {
            get { return commandsQueue.Count == 0; }
        }

        /// <summary>
        /// Queue.Dequeue throws InvalidOperationException on an empty queue, so callers check
        /// IsEmpty first, as SendBufferToOcr does.
        /// </summary>
        public PeripheralsCommand GetCommand()
        {
            return commandsQueue.Dequeue();
        }

        public void AddCommand(PeripheralsCommand command)
        {
            commandsQueue.Enqueue(command);
        }

        public void SendBufferToOcr()
        {
            while (!IsEmpty)
            {
                var command = GetCommand();
                Messenger.Default.Send(new PeripheralsCommandReceived(command));
            }
        }
    }
}
