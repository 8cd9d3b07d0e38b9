using Xunit;
using ZonalOCR.Constants;
using ZonalOCR.Peripherals;

namespace ZonalOCR.Tests
{
    /// <summary>
    /// Before the log-in, the printer's and the launcher's files wait in the buffer.
    /// </summary>
    public class PeripheralsParametersReceiverTests
    {
        private static PeripheralsCommand Receive(params string[] args)
        {
            while (!PeripheralsCommandsBuffer.Instance.IsEmpty)
            {
                PeripheralsCommandsBuffer.Instance.GetCommand();
            }

            PeripheralsParametersReceiver.CheckForStartupCommands(args);
            return PeripheralsCommandsBuffer.Instance.IsEmpty ? null : PeripheralsCommandsBuffer.Instance.GetCommand();
        }

        [Fact]
        public void PrintedFileIsQueuedForRecognitionAndDeletion()
        {
            var command = Receive("C:\\Program Files\\ZonalOCR\\ZonalOCR.EXE", "C:\\Temp\\job.pdf", "-d");

            Assert.Equal(new[] { "C:\\Temp\\job.pdf" }, command.Filenames);
            Assert.True(command.IsDelete);
            Assert.Equal(SourceType.Peripherals, command.SourceType);
            Assert.True(PeripheralsCommandsBuffer.Instance.IsEmpty);
        }

        [Fact]
        public void OnlyAnExactDashDDeletesTheFile()
        {
            var command = Receive("C:\\Temp\\job.pdf", "-D", "-d");

            Assert.Equal("C:\\Temp\\job.pdf", command.Filenames[0]);
            Assert.False(command.IsDelete);
        }

        [Fact]
        public void NoFileNoCommand()
        {
            Assert.Null(Receive("ZonalOCR.exe"));
            Assert.Null(Receive());
        }
    }
}
