// Stand-in for the product's Array Manager server (the service that commands the mail servers of an
// array). It keeps the array's state in memory, loaded at start from a data file, and serves it to the
// stand-in RPC client (stubs/RPCClient) over .NET Remoting on TCP, on loopback only.
// Usage: ArrayManager.exe <data file> [--port N] [--outbox DIR]
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Xml.Serialization;
using LantaLia.RPCClient;

namespace ArrayManager
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: ArrayManager.exe <data file> [--port N] [--outbox DIR]");
				return 2;
			}
			string outbox = null;
			int port = ArrayManagerNames.DefaultPort;
			for (int i = 1; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				else if (args[i] == "--outbox") outbox = args[i + 1];
			}
			ArrayState state = Load(args[0]);
			if (outbox != null)
				state.Outbox = outbox;
			else if (!Path.IsPathRooted(state.Outbox))
				state.Outbox = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), state.Outbox);
			Directory.CreateDirectory(state.Outbox);

			Start(state, port);
			Console.WriteLine("Array Manager stand-in listening on tcp://127.0.0.1:{0}/{1}", port, ArrayManagerNames.ObjectUri);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		public static ArrayState Load(string file)
		{
			using (FileStream stream = File.OpenRead(file))
				return (ArrayState)new XmlSerializer(typeof(ArrayState)).Deserialize(stream);
		}

		public static void Start(ArrayState state, int port)
		{
			IDictionary props = new Hashtable();
			props["port"] = port;
			props["bindTo"] = "127.0.0.1";
			props["name"] = "ArrayManager";
			BinaryServerFormatterSinkProvider sink = new BinaryServerFormatterSinkProvider();
			sink.TypeFilterLevel = TypeFilterLevel.Full;
			ChannelServices.RegisterChannel(new TcpServerChannel(props, sink), false);
			RemotingServices.Marshal(new ArrayManagerService(state), ArrayManagerNames.ObjectUri, typeof(IArrayManager));
		}
	}

	/// <summary>The well-known object: checks credentials and opens sessions.</summary>
	public class ArrayManagerService : MarshalByRefObject, IArrayManager
	{
		readonly ArrayState m_state;

		public ArrayManagerService(ArrayState state)
		{
			m_state = state;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		public IArraySession Login(string user, string domain, string password)
		{
			lock (m_state)
			{
				foreach (Account account in m_state.Accounts)
				{
					if (string.Equals(account.User, user, StringComparison.OrdinalIgnoreCase)
						&& string.Equals(account.Domain, domain, StringComparison.OrdinalIgnoreCase)
						&& account.Password == password)
						return new Session(m_state, account);
				}
			}
			return null;
		}
	}

	/// <summary>One connected account; each area's calls are in a file of their own.</summary>
	public partial class Session : MarshalByRefObject, IArraySession
	{
		readonly ArrayState m_state;
		readonly Account m_account;

		public Session(ArrayState state, Account account)
		{
			m_state = state;
			m_account = account;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		public int GetRights()
		{
			return m_account.Rights;
		}

		/// <summary>Writes one mail the array would send to the outbox folder; returns its path.</summary>
		protected string WriteOutbox(string kind, string to, string subject, string body)
		{
			string name = string.Format("{0:yyyyMMddHHmmssfff}-{1}-{2}.eml", DateTime.Now, kind, Guid.NewGuid().ToString("N").Substring(0, 8));
			string path = Path.Combine(m_state.Outbox, name);
			File.WriteAllText(path, "To: " + to + "\r\nSubject: " + subject + "\r\n\r\n" + body);
			return path;
		}
	}
}
