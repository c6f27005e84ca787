using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MMWeb.Tests
{
	/// <summary>
	/// Starts the Array Manager stand-in on a free loopback port with a copy of the sample data and an
	/// empty outbox; stops it when the test class is done.
	/// </summary>
	public class ArrayManagerFixture : IDisposable
	{
		public const string Server = "127.0.0.1";
		public readonly ushort Port;
		public readonly string Outbox;
		readonly Process m_process;

		public static string RepoRoot
		{
			get
			{
				string dir = AppDomain.CurrentDomain.BaseDirectory;
				while (!File.Exists(Path.Combine(dir, "MMWeb.slnx")))
					dir = Path.GetDirectoryName(dir);
				return dir;
			}
		}

		public ArrayManagerFixture()
		{
			string work = Path.Combine(Path.GetTempPath(), "amtest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(work);
			string data = Path.Combine(work, "sample.xml");
			File.Copy(Path.Combine(RepoRoot, "stubs", "ArrayManager", "sample.xml"), data);
			Outbox = Path.Combine(work, "outbox");
			Port = (ushort)FreePort();
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ArrayManager.exe");
			ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" --port {2} --outbox \"{3}\"", exe, data, Port, Outbox));
			start.UseShellExecute = false;
			m_process = Process.Start(start);
			for (int i = 0; i < 200; i++)
			{
				try
				{
					using (TcpClient client = new TcpClient(Server, Port))
						return;
				}
				catch (SocketException)
				{
					Thread.Sleep(100);
				}
			}
			throw new InvalidOperationException("The Array Manager stand-in did not start");
		}

		static readonly Random s_random = new Random();

		/// <summary>A free loopback port below 32768 (the FastCGI server reads site ports as Int16).</summary>
		public static int FreePort()
		{
			while (true)
			{
				TcpListener listener = new TcpListener(IPAddress.Loopback, s_random.Next(20000, 32000));
				try
				{
					listener.Start();
					return ((IPEndPoint)listener.LocalEndpoint).Port;
				}
				catch (SocketException)
				{
				}
				finally
				{
					listener.Stop();
				}
			}
		}

		public void Dispose()
		{
			try
			{
				m_process.Kill();
			}
			catch (InvalidOperationException)
			{
			}
		}
	}
}
