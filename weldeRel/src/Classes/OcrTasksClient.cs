using System;
using System.ServiceModel;
using weldeRel.Data;
using weldeRel.Commands;
using weldeRel.Classes;
using weldeRel.Data.FolderTemplates;
using weldeRel.Data.Profiling;
using Newtonsoft.Json;

namespace weldeRel.Classes
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class OcrTasksClient : System.ServiceModel.ClientBase<OcrTasks>, OcrTasks
    {

        public static OcrTasksClient CreateClient()
        {
            string address = "net.pipe://localhost/OcrTasks";
            return new OcrTasksClient(new NetNamedPipeBinding()
            {
                CloseTimeout = new System.TimeSpan(0, 1, 0),
                OpenTimeout = new System.TimeSpan(0, 1, 0),
                ReceiveTimeout = new System.TimeSpan(0, 10, 0),
                SendTimeout = new System.TimeSpan(0, 1, 0),
                TransactionFlow = false,
                TransferMode = System.ServiceModel.TransferMode.Streamed,
                TransactionProtocol = System.ServiceModel.TransactionProtocol.OleTransactions,
                HostNameComparisonMode = System.ServiceModel.HostNameComparisonMode.StrongWildcard,
                MaxBufferPoolSize = 0x7fffffffL,
                MaxBufferSize = 0x7fffffff,
                MaxConnections = 10,
                MaxReceivedMessageSize = 0x7fffffffL,
                Security = { Mode = System.ServiceModel.NetNamedPipeSecurityMode.Transport, Transport = { ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign } },
                ReaderQuotas = { MaxDepth = 32, MaxStringContentLength = 8192, MaxArrayLength = 16384, MaxBytesPerRead = 4096, MaxNameTableCharCount = 16384 }
            }, new EndpointAddress(address));
        }

		public OcrTasksClient()
		{}
		public OcrTasksClient(string endpointConfigurationName)
			: base(endpointConfigurationName)
        { }

		public OcrTasksClient(string endpointConfigurationName, string remoteAddress)
			: base(endpointConfigurationName, remoteAddress)
        { }

		public OcrTasksClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress)
			: base(endpointConfigurationName, remoteAddress)
        { }

		public OcrTasksClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress)
			: base(binding, remoteAddress)
        { }
		#region "OcrTasks.GetOcrStatus(int)"
		public weldeRel.Commands.OcrStatus GetOcrStatus(int port)
		{
			return base.Channel.GetOcrStatus(port);
		}
		#endregion

		#region "OcrTasks.Pause(int)"
		public void Pause(int port)
		{
			base.Channel.Pause(port);
		}

		#endregion
		#region "OcrTasks.Run(int)"

		public void Run(int port)
		{
			base.Channel.Run(port);
		}
		#endregion

		#region "OcrTasks.GetRemainingCount(int)"
		public long GetRemainingCount(int port)
		{
			return base.Channel.GetRemainingCount(port);
		}
		#endregion

	}

}
