// Stand-in for the product's Array Manager server: the servers of the array, their services, sender
// queues, alerts, statistics, spam-definition status and licence details, served to the console
// account. Killing a queued message takes it out of the queue (with a notice to its sender in the
// outbox when asked), also from the Sender thread delivering it; processing a domain now resets its
// retry time; dialling now brings the link up and retries every queued domain now.
using System;
using System.Collections.Generic;
using LantaLia.RPCClient;

namespace ArrayManager
{
	public partial class Session
	{
		/// <summary>MMSecurityRights bits the calls below need.</summary>
		const int ConsoleConnect = 0x2, KillQueuedMsg = 0x8;
		/// <summary>The one interface offered for ValidateInterface (ServiceType.AuthenticatedAdmin).</summary>
		const int AuthenticatedAdmin = 0;

		void Require(int right)
		{
			if ((m_account.Rights & right) != right)
				throw new UnauthorizedAccessException("5 - Access is denied");
		}

		public long GetLoadTime()
		{
			return m_state.LoadTime;
		}

		public bool ValidateInterface(string uuid, int version, int serviceType)
		{
			return string.Equals(uuid, CServicesManager.InterfaceUuid, StringComparison.OrdinalIgnoreCase)
				&& version == CServicesManager.InterfaceVersion && serviceType == AuthenticatedAdmin;
		}

		public List<ServerRecord> GetServers()
		{
			lock (m_state)
			{
				Require(ConsoleConnect);
				return m_state.Servers;
			}
		}

		public ServerRecord GetServer(int serverId)
		{
			lock (m_state)
			{
				Require(ConsoleConnect);
				foreach (ServerRecord server in m_state.Servers)
					if (server.Id == serverId)
						return server;
				throw new ArgumentException("No server with id " + serverId);
			}
		}

		SenderRecord Sender(int serverId)
		{
			ServerRecord server = GetServer(serverId);
			if (server.Sender == null)
				throw new InvalidOperationException("The Sender service is not running on " + server.Name);
			return server.Sender;
		}

		public void KillSenderMessage(int serverId, string messageName, bool notify)
		{
			lock (m_state)
			{
				Require(KillQueuedMsg);
				SenderRecord sender = Sender(serverId);
				SenderThreadRecord thread = sender.Threads.Find(t => t.MessageName == messageName);
				if (thread != null)
				{
					sender.Threads.Remove(thread);
					if (notify)
						WriteOutbox("notice", thread.Sender, "Undeliverable: " + messageName,
							"Your message to " + thread.Recipients + " was removed from the delivery queue by the administrator.");
					return;
				}
				foreach (QueuedDomainRecord domain in sender.Domains)
				{
					QueuedMessageRecord msg = domain.Messages.Find(m => m.Name == messageName);
					if (msg == null)
						continue;
					domain.Messages.Remove(msg);
					if (domain.Messages.Count == 0)
						sender.Domains.Remove(domain);
					if (notify)
						WriteOutbox("notice", msg.Sender, "Undeliverable: " + msg.Subject,
							"Your message to " + msg.Recipient + " was removed from the delivery queue by the administrator.");
					return;
				}
				throw new ArgumentException("The message " + messageName + " is not queued");
			}
		}

		public void ProcessDomainNow(int serverId, string domain, bool specialRoute)
		{
			lock (m_state)
			{
				foreach (QueuedDomainRecord d in Sender(serverId).Domains)
				{
					if (string.Equals(d.Name, domain, StringComparison.OrdinalIgnoreCase) && d.SpecialRoute == specialRoute)
					{
						d.NextRetry = 0;
						return;
					}
				}
				throw new ArgumentException("The domain " + domain + " is not queued");
			}
		}

		public void DialNow(int serverId)
		{
			lock (m_state)
			{
				SenderRecord sender = Sender(serverId);
				if (!sender.DialUp)
					throw new InvalidOperationException("The Sender does not use a dial-up connection");
				sender.LinkUp = true;
				sender.Domains.ForEach(d => d.NextRetry = 0);
			}
		}

		public List<AlertRecord> GetAlerts(bool activeOnly)
		{
			lock (m_state)
			{
				Require(ConsoleConnect);
				return m_state.Alerts.FindAll(a => a.Active || !activeOnly);
			}
		}

		public StatisticsRecord GetStatistics()
		{
			lock (m_state)
			{
				Require(ConsoleConnect);
				return m_state.Statistics;
			}
		}

		public SpamDefinitionRecord GetSpamDefinitions()
		{
			lock (m_state)
			{
				Require(ConsoleConnect);
				return m_state.SpamDefinitions;
			}
		}

		public LicenceRecord GetLicence()
		{
			lock (m_state)
			{
				Require(ConsoleConnect);
				return m_state.Licence;
			}
		}

		public ArrayStatusRecord GetArrayStatus()
		{
			lock (m_state)
			{
				Require(ConsoleConnect);
				return m_state.ArrayStatus;
			}
		}
	}
}
