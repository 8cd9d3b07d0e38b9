/*
 * Turns startup arguments into one command that has one file and an optional delete flag. The
 * command is sent through the messenger at once if the user is logged in; otherwise it is buffered
 * for PeripheralsCommandsBuffer to send later.
 */
using System;
using ZonalOCR.Common;
using ZonalOCR.Constants;

namespace ZonalOCR.Peripherals
{
    public class PeripheralsParametersReceiver
    {
        public static void CheckForStartupCommands(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                return;
            }

            var itemsCounter = 0;

            // Example: ["...\ZonalOCR.exe", "a.pdf", "-d"] skips the executable, takes a.pdf and
            // sets delete to true. ["a.pdf"] takes a.pdf with delete false. Any further arguments
            // are ignored.
            var previousValueName = args[0].Trim().ToLower();
            if ( previousValueName.EndsWith("ZonalOCR.exe".ToLower()))
            {
                itemsCounter++;
            }

            // If the only argument is the executable path, no command is built.
            if (itemsCounter >= args.Length)
            {
                return;
            }

            var filepathIndex = itemsCounter;
            var filename = args[filepathIndex];

            var deleteFile = false;

            var deleteOptionIndex = filepathIndex + 1;
            if (deleteOptionIndex < args.Length)
            {
                // Only the exact, case-sensitive "-d" turns deletion on.
                deleteFile = args[deleteOptionIndex] == "-d";
            }

            var command = new PeripheralsCommand
            {
                IsDelete = deleteFile,
                SourceType = SourceType.Peripherals
            };
            command.Filenames.Add(filename);

            if (CommonParameters.Instance.IsLogged)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Messaging.PeripheralsCommandReceived(command));
            }
            else
            {
                PeripheralsCommandsBuffer.Instance.AddCommand(command);
            }
        }
    }
}
