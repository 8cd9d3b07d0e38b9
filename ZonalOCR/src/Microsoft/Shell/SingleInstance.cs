using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Microsoft.Shell
{
    /// <summary>
    /// Keeps one instance of the application per user session: a named mutex marks the first instance,
    /// and a named pipe carries a later launch's command-line arguments to it, where they are handed
    /// to <see cref="ISingleInstanceApp.SignalExternalCommandLineArgs"/> on the UI thread.
    /// </summary>
    public static class SingleInstance<TApplication>
        where TApplication : Application, ISingleInstanceApp
    {
        private static Mutex singleInstanceMutex;
        private static string pipeName;
        private static Thread listener;
        private static volatile bool stopping;

        /// <summary>
        /// True for the first instance, which then listens for later launches; false for a later
        /// launch, whose arguments have been sent to the first instance.
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            var applicationIdentifier = uniqueName + Environment.UserName;
            pipeName = applicationIdentifier + "_pipe";

            bool firstInstance;
            singleInstanceMutex = new Mutex(true, applicationIdentifier, out firstInstance);
            if (firstInstance)
            {
                listener = new Thread(Listen) { IsBackground = true, Name = "SingleInstance" };
                listener.Start();
            }
            else
            {
                try
                {
                    SignalFirstInstance(Environment.GetCommandLineArgs());
                }
                catch (Exception ex) when (ex is TimeoutException || ex is IOException)
                {
                    // The first instance is not listening (starting or closing): this launch's
                    // arguments are dropped.
                }
            }

            return firstInstance;
        }

        public static void Cleanup()
        {
            stopping = true;
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.Close();
                singleInstanceMutex = null;
            }
        }

        private static void SignalFirstInstance(string[] args)
        {
            using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                client.Connect(5000);
                using (var writer = new BinaryWriter(client))
                {
                    writer.Write(args.Length);
                    foreach (var arg in args)
                    {
                        writer.Write(arg);
                    }
                }
            }
        }

        private static void Listen()
        {
            while (!stopping)
            {
                var args = new List<string>();
                using (var server = new NamedPipeServerStream(pipeName, PipeDirection.In, 1))
                {
                    server.WaitForConnection();
                    using (var reader = new BinaryReader(server))
                    {
                        try
                        {
                            var count = reader.ReadInt32();
                            for (int i = 0; i < count; i++)
                            {
                                args.Add(reader.ReadString());
                            }
                        }
                        catch (EndOfStreamException)
                        {
                            continue;
                        }
                    }
                }

                var application = Application.Current;
                if (application == null || stopping)
                {
                    continue;
                }

                application.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    ((TApplication)application).SignalExternalCommandLineArgs(args)));
            }
        }
    }
}
