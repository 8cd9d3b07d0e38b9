using System;
using System.IO;
using Xunit;
using ZonalOCR.Helpers;

namespace ZonalOCR.Tests
{
    public class ExitTests
    {
        /// <summary>
        /// On exit the program clears its temp folder; the log, configured as the program ships it, is kept.
        /// </summary>
        [Fact]
        public void ExitClearsTheTempImagesAndKeepsTheLog()
        {
            Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar));
            log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZonalOCR.exe.config")));
            LogHelper.Info("before exit");
            string image = DrarivanOCR.TempFilesUtils.GetTempFileForProcessedImage();
            File.WriteAllText(image, "page");
            string log = ((log4net.Appender.FileAppender)log4net.LogManager.GetRepository().GetAppenders()[0]).File;

            RemoveTempDataHelper.RemoveTempData();

            Assert.False(File.Exists(image));
            Assert.True(File.Exists(log));
            log4net.LogManager.Shutdown();
        }
    }
}
