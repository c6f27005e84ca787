/*
 * Exercises ServerManager and AlertsManager against the sample data on the class fixture's port.
 * Server 2, the second listed, has its Sender stopped, which decides whether its status and thread
 * calls succeed. The fixture and its outbox are shared within the class, so killing a queued
 * message and retrying a domain change what later tests read. Calls the server refuses return
 * false or null with the reason in ErrorMsg, while RPC failures throw RPCException.
 */
using System;
using System.IO;
using MMWebInterface;
using Xunit;

namespace MMWeb.Tests
{
	/// <summary>001's ServerManager and AlertsManager against the Array Manager stand-in's sample data.</summary>
	public class ServerTests : IClassFixture<ArrayManagerFixture>
	{
		readonly ArrayManagerFixture m_am;

		public ServerTests(ArrayManagerFixture am)
		{
			m_am = am;
		}

		ServerManager Admin()
		{
			ServerManager manager = new ServerManager();
			Assert.True(manager.Connect(ArrayManagerFixture.Server, m_am.Port, "admin", "ARRAY", "admin123"));
			return manager;
		}

		[Fact]
		public void ListsServersWithTheirServices()
		{
			ServerManager manager = Admin();
			MMServerInfo[] servers = manager.GetAllServers();
			Assert.Equal(new[] { "MAIL01", "MAIL02" }, Array.ConvertAll(servers, s => s.ServerName));
			Assert.Equal(4, servers[0].Services.Length);
			Assert.Empty(servers[0].StoppedServices);
			Assert.Equal(new[] { "Sender" }, servers[1].StoppedServices);

			IntPtr running = IntPtr.Zero;
			// The call returns true when the query itself succeeds and reports the service as
			// running (1) or stopped (0) through the ref value.
			Assert.True(manager.GetServiceStatus(2, MMServiceEnum.mmsReceiver, ref running));
			Assert.Equal(1, running.ToInt32());
			Assert.True(manager.GetServiceStatus(2, MMServiceEnum.mmsSender, ref running));
			Assert.Equal(0, running.ToInt32());
		}

		[Fact]
		public void ReadsSenderAndReceiverThreads()
		{
			ServerManager manager = Admin();
			MMSenderDetails sender = new MMSenderDetails();
			Assert.True(manager.GetSenderDetails(1, ref sender));
			Assert.Equal(2, sender.NumberOfThreads);
			// ThreadDetails holds untyped entries, so each must be cast to the sender or receiver
			// thread type.
			MMSenderThreadDetails second = (MMSenderThreadDetails)sender.ThreadDetails[1];
			Assert.Equal("example.org", second.Domain);
			Assert.Equal("B4F0A1C2.0002", second.MessageName);
			Assert.InRange(second.StartTime, DateTime.Now.AddMinutes(-10), DateTime.Now);

			MMReceiverDetails receiver = new MMReceiverDetails();
			Assert.True(manager.GetReceiverDetails(1, ref receiver));
			Assert.Equal(2, receiver.NumberOfThreads);
			Assert.Equal("smtp.example.net", ((MMReceiverThreadDetails)receiver.ThreadDetails[1]).HELOName);

			// Server 2's stopped Sender makes the detail call fail with the reason in ErrorMsg.
			Assert.False(manager.GetSenderDetails(2, ref sender));
			Assert.Contains("not running", manager.ErrorMsg);
		}

		[Fact]
		public void QueuedMessageIsKilledAndDomainProcessedNow()
		{
			ServerManager manager = Admin();
			MMDomainInfo[] domains = manager.GetSenderDomainList(1);
			Assert.Equal(new[] { "example.net", "example.org" }, Array.ConvertAll(domains, d => d.DomainName));
			Assert.False(domains[0].RetryImmediately);

			MMDomainDetails details = manager.GetSenderDomainDetails(1, "example.net", false);
			Assert.Equal(new[] { "mx1.example.net", "mx2.example.net" }, Array.ConvertAll(details.MXDetails, mx => mx.Name));
			Assert.Equal("1 Days, 3 Hours, 5 Mins", details.MXDetails[1].TimeToLiveString);
			Assert.Equal(2, details.Messages.Length);
			Assert.Equal("Quarterly figures", details.Messages[0].Subject);

			// Killing a queued message with true removes it from the domain's queue and mails a
			// notice to its sender.
			Assert.True(manager.KillSenderMessage(1, "B4F0A0F1.0003", true));
			details = manager.GetSenderDomainDetails(1, "example.net", false);
			Assert.Equal(new[] { "B4F0A0F7.0004" }, Array.ConvertAll(details.Messages, m => m.MessageName));
			Assert.Contains("To: alice@example.com", File.ReadAllText(Assert.Single(Directory.GetFiles(m_am.Outbox, "*notice*"))));

			// ProcessDomainNow flags the domain to retry immediately, which the domain list then
			// shows.
			Assert.True(manager.ProcessDomainNow(1, "example.net", false));
			Assert.True(manager.GetSenderDomainList(1)[0].RetryImmediately);
			Assert.True(manager.DialNow(1));
		}

		[Fact]
		public void ReadsTodaysStatisticsLicenceAndSpamDefinitions()
		{
			ServerManager manager = Admin();
			MMArrayStats stats = new MMArrayStats();
			// Statistics are asked for by today's local date; Threats and Folders are untyped
			// lists of MMStatsCount.
			Assert.True(manager.GetArrayStats(DateTime.Now.Date, ref stats));
			Assert.Equal(412u, stats.MsgsSpam);
			Assert.Equal(6, stats.Threats.Count);
			Assert.Equal("Blacklisted hosts", ((MMStatsCount)stats.Threats[1]).Name);
			Assert.Equal(68, ((MMStatsCount)stats.Folders[2]).Count);

			MMLicenseDetails licence = manager.GetLicense();
			Assert.Equal(500, licence.Users);
			Assert.False(licence.IsExpired);
			Assert.Equal("3.1.0412", manager.GetSpamCensorData().SpamCensorVersion);
			Assert.Equal(342, manager.GetUserCount());
			Assert.True(manager.IsQuarantineCountsEnabled());

			DateTime configTime = DateTime.MinValue;
			Assert.True(manager.GetCurrentConfigTimeStamp(ref configTime));
			Assert.Equal(configTime, manager.GetAllServers()[0].ConfigTimeStamp);
		}

		[Fact]
		public void ListsActiveOrAllAlerts()
		{
			AlertsManager alerts = new AlertsManager();
			Assert.True(alerts.Connect(ArrayManagerFixture.Server, m_am.Port, "admin", "ARRAY", "admin123"));
			// true returns only active alerts; false adds the inactive ones.
			MMAlert[] active = alerts.GetAllAlerts(true);
			Assert.Equal(2, active.Length);
			Assert.All(active, a => Assert.True(a.Active));
			Assert.Equal(MMAlertType.atServiceNotRunning, active[0].AlertTypeId);
			Assert.Equal("MAIL02", active[0].ServerNode);
			Assert.Equal(4, alerts.GetAllAlerts(false).Length);
		}

		[Fact]
		public void ValidatesTheInterfaceAndRefusesAnUnknownOne()
		{
			Assert.True(ServerManager.ValidateInterfaceAndVersion(ArrayManagerFixture.Server, m_am.Port, "config", "ARRAY", "config123", ServerManager.ServiceManagerUuid, ServiceType.AuthenticatedAdmin));
			// A random interface id is rejected with an RPCException carrying this code rather
			// than a false result.
			RPCException ex = Assert.Throws<RPCException>(() => ServerManager.ValidateInterfaceAndVersion(ArrayManagerFixture.Server, m_am.Port, "config", "ARRAY", "config123", Guid.NewGuid().ToString(), ServiceType.AuthenticatedAdmin));
			Assert.Equal(1717u, ex.Code);
		}

		[Fact]
		public void AccountWithoutConsoleRightIsRefused()
		{
			ServerManager manager = new ServerManager();
			Assert.True(manager.Connect(ArrayManagerFixture.Server, m_am.Port, "config", "ARRAY", "config123"));
			// The config account signs in but lacks srConsoleConnect, so server calls return null
			// with the denial in ErrorMsg.
			Assert.Equal(0, (int)(manager.CheckAccess() & MMSecurityRights.srConsoleConnect));
			Assert.Null(manager.GetAllServers());
			Assert.Contains("Access is denied", manager.ErrorMsg);
		}
	}
}
