// Stand-in for the product's own server (not in the tree, can't be had): hosts the ServerTasks
// contract at net.tcp://address:port/ServerTasks with the binding the client builds
// (AldenoBindingFactory), so ServerTasksClient reaches it unchanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using weldeRel.Classes;

namespace ProductServer
{
    public class ProductServerHost : IDisposable
    {
        private readonly ServiceHost _host;

        public ProductServerHost(ProductServerStore store, string address, int port, string serverName)
        {
            Store = store;
            Address = new Uri(string.Format("net.tcp://{0}:{1}/ServerTasks", address, port));
            _host = new ServiceHost(new ServerTasksService(store, serverName, port));
            _host.AddServiceEndpoint(typeof(ServerTasks), AldenoBindingFactory.CreateCustomEncryptionBinding(), Address);
            if (Type.GetType("Mono.Runtime") == null)
            {
                // On Windows the binding is TLS: the server presents the "AldenoServer" certificate
                // that AldenoCertInstaller puts into the machine's store.
                _host.Credentials.ServiceCertificate.SetCertificate(StoreLocation.LocalMachine, StoreName.My,
                    X509FindType.FindBySubjectName, "AldenoServer");
            }
            foreach (var operation in _host.Description.Endpoints[0].Contract.Operations)
            {
                var behavior = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                if (behavior != null)
                {
                    behavior.MaxItemsInObjectGraph = int.MaxValue;
                }
            }
        }

        public ProductServerStore Store { get; private set; }

        public Uri Address { get; private set; }

        /// <summary>
        /// Opens the host outside any synchronization context of the calling thread, so that
        /// neither the listener nor the calls are tied to it.
        /// </summary>
        public void Open()
        {
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                _host.Open();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
            if (Type.GetType("Mono.Runtime") != null)
            {
                WakeMonoListener();
            }
        }

        /// <summary>
        /// Two faults of Mono's net.tcp listener leave a client waiting for good: it queues a
        /// connection that comes in just as it starts waiting for one without waking itself, and
        /// it drops a new connection while a closing one is still on its list of sessions. This
        /// keeps that list empty (nothing here needs it) and wakes the listener now and then when
        /// a connection waits in its queue.
        /// </summary>
        private void WakeMonoListener()
        {
            var listener = _host.ChannelDispatchers[0].Listener;
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var queued = listener.GetType().GetField("accepted_clients", flags);
            var waiting = listener.GetType().GetField("accept_handles", flags);
            var sessions = listener.GetType().GetField("accepted_channels", flags);
            if (queued == null || waiting == null || sessions == null)
            {
                return;
            }
            sessions.SetValue(listener, Activator.CreateInstance(
                typeof(UnkeptCollection<>).MakeGenericType(sessions.FieldType.GetGenericArguments()[0])));
            _wakeTimer = new Timer(state =>
            {
                var clients = (ICollection)queued.GetValue(listener);
                var handles = (IEnumerable<ManualResetEvent>)waiting.GetValue(listener);
                if (clients != null && handles != null && clients.Count > 0)
                {
                    foreach (var handle in handles.ToList())
                    {
                        handle.Set();
                    }
                }
            }, null, 200, 200);
        }

        private Timer _wakeTimer;

        /// <summary>
        /// A collection that keeps nothing added to it.
        /// </summary>
        private class UnkeptCollection<T> : SynchronizedCollection<T>
        {
            protected override void InsertItem(int index, T item)
            {
            }
        }

        public void Dispose()
        {
            if (_wakeTimer != null)
            {
                _wakeTimer.Dispose();
            }
            try
            {
                _host.Close();
            }
            catch (CommunicationException)
            {
                _host.Abort();
            }
            catch (TimeoutException)
            {
                _host.Abort();
            }
        }
    }
}
