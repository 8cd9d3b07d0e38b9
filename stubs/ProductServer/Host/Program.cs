// Stand-in for the product's own server (not in the tree, can't be had): the console program that
// hosts it and announces it (its port and name) to the clients' server discovery.
// Usage: ProductServerHost --port N [--address 127.0.0.1] [--name NAME] [--root-password P] [--cabinet NAME]...
using System;
using System.Collections.Generic;
using System.Threading;
using pelvaLia;

namespace ProductServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string address = "127.0.0.1";
            string name = "ProductServer";
            string rootPassword = string.Empty;
            int port = 0;
            var cabinets = new List<string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--address": address = args[i + 1]; break;
                    case "--port": int.TryParse(args[i + 1], out port); break;
                    case "--name": name = args[i + 1]; break;
                    case "--root-password": rootPassword = args[i + 1]; break;
                    case "--cabinet": cabinets.Add(args[i + 1]); break;
                }
            }
            if (port <= 0 || port > 65535)
            {
                Console.Error.WriteLine("Usage: ProductServerHost --port N [--address 127.0.0.1] [--name NAME] [--root-password P] [--cabinet NAME]...");
                return 2;
            }

            var store = ProductServerStore.CreateWithRootUser(rootPassword);
            cabinets.ForEach(cabinet => store.AddCabinet(cabinet));
            using (var host = new ProductServerHost(store, address, port, name))
            {
                host.Open();
                // Answers the clients' server discovery (the login page's list), as the product's server does.
                var discovery = ServerDiscovery.AddInstance(port, name);
                discovery.StartListening();
                Console.WriteLine("Serving ServerTasks at {0} (user root). Press Enter to stop.", host.Address);
                // Without a console input (stdin closed) it serves until the process is ended.
                if (Console.ReadLine() == null)
                {
                    Thread.Sleep(Timeout.Infinite);
                }
                discovery.StopListening();
            }
            return 0;
        }
    }
}
