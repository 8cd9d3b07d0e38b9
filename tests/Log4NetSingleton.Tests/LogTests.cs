using System;
using System.Linq;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using Log4NetSingleton;
using Xunit;

namespace Log4NetSingleton.Tests
{
    public class LogTests
    {
        [Fact]
        public void InfoAndErrorEntriesReachTheLog()
        {
            var memory = new MemoryAppender();
            BasicConfigurator.Configure(memory);
            Log.SetSystemLoggerName("Tests");

            Log.Info("started");
            Log.Error("failed", new InvalidOperationException("boom"));

            var events = memory.GetEvents();
            Assert.Contains(events, e => e.Level == Level.Info && e.RenderedMessage == "started" && e.LoggerName == "System.Tests");
            Assert.Contains(events, e => e.Level == Level.Error && e.ExceptionObject is InvalidOperationException);
        }
    }
}
