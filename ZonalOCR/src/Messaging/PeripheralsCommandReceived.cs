/*
 * Carries one PeripheralsCommand, given to the constructor and exposed as Command.
 */
using ZonalOCR.Peripherals;

namespace ZonalOCR.Messaging
{
    public class PeripheralsCommandReceived
    {
        public PeripheralsCommand Command { get; set; }

        public PeripheralsCommandReceived(PeripheralsCommand command)
        {
            this.Command = command;
        }
    }
}
