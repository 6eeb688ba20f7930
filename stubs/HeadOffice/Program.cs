// Stand-in for the head office's connection service, for tests: a WCF ServiceHost (net.tcp, no security) that
// implements the project's IConnectionService, keeps each call's DataSet as an XML file in a folder and answers "OK".
using System;
using System.Data;
using System.IO;
using System.ServiceModel;
using System.Threading;
using VPNConnectionService;

namespace HeadOffice
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	class ConnectionService : IConnectionService
	{
		private readonly string folder;
		private int calls;

		public ConnectionService(string folder)
		{
			this.folder = folder;
		}

		public string UpdateBranchData(string phId, DataSet data, string factTable, DateTime cdt, string tNo, DateTime factEdt, string factCode, int isNewData)
		{
			int n = Interlocked.Increment(ref calls);
			data.DataSetName = factTable;
			data.WriteXml(Path.Combine(folder, n.ToString("D4") + "_" + phId.TrimStart('#') + "_" + factTable + "_" + tNo + ".xml"));
			return "OK";
		}
	}

	class Program
	{
		/// <summary>HeadOffice net.tcp://127.0.0.1:PORT/ConnectionService FOLDER</summary>
		static void Main(string[] args)
		{
			Directory.CreateDirectory(args[1]);
			using (ServiceHost host = new ServiceHost(new ConnectionService(args[1])))
			{
				host.AddServiceEndpoint(typeof(IConnectionService), new NetTcpBinding(SecurityMode.None), args[0]);
				host.Open();
				Console.WriteLine("READY");
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
