using System;
using LantaLia.RPCClient;
using MMWebInterface;
using Xunit;

namespace MMWeb.Tests
{
	/// <summary>001's converters from native structures laid out in unmanaged memory, as the client hands them back.</summary>
	public unsafe class ConverterTests
	{
		[Fact]
		public void MailFolderCopiesTheNativeFolder()
		{
			RuleFolderItem* item = NativeHelpers.New<RuleFolderItem>();
			item->m_folderId = 12;
			item->m_parentId = 1;
			item->m_name = NativeHelpers.AllocString("Spam");
			item->m_path = NativeHelpers.AllocString("Quarantine\\Spam");
			item->m_type = (int)MMConsoleFolderType.ftStandard;
			item->m_isReadOnly = 5;
			MailFolder folder = item;
			Assert.Equal(12, folder.FolderID);
			Assert.Equal("Quarantine\\Spam", folder.FolderPath);
			Assert.True(folder.IsReadOnly);
			Assert.False(folder.IsPassThru);
		}

		[Fact]
		public void ZeroRetryTimeMeansRetryImmediately()
		{
			DomainInfo* info = NativeHelpers.New<DomainInfo>();
			info->m_domainName = NativeHelpers.AllocString("example.org");
			MMDomainInfo now = info;
			Assert.Equal("Immediately", now.StringRetryTime);

			DateTime retry = new DateTime(2030, 5, 1, 15, 4, 5, DateTimeKind.Utc);
			DomainDetails* details = NativeHelpers.New<DomainDetails>();
			details->m_wStrName = NativeHelpers.AllocString("example.org");
			details->m_nextRetryTime = (long)(retry - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
			MMDomainDetails later = new MMDomainDetails(details);
			Assert.False(later.RetryImmediately);
			Assert.Equal(retry.ToLocalTime(), later.NextRetryTime);
		}

		[Fact]
		public void TimeToLiveShowsDaysFromTwoDaysUp()
		{
			Assert.Equal("Never Expires", Mx(uint.MaxValue).TimeToLiveString);
			Assert.Equal("3 Hours, 5 Mins", Mx((uint)new TimeSpan(1, 3, 5, 0).TotalSeconds).TimeToLiveString);
			Assert.Equal("2 Days, 0 Hours, 1 Mins", Mx((uint)new TimeSpan(2, 0, 1, 0).TotalSeconds).TimeToLiveString);
			Assert.Equal("Expired", Mx(0).TimeToLiveString);
		}

		static MMMXDetails Mx(uint ttl)
		{
			MXDetails* mx = NativeHelpers.New<MXDetails>();
			mx->m_wStrName = NativeHelpers.AllocString("mx.example.org");
			mx->m_ttl = ttl;
			return new MMMXDetails(mx);
		}

		[Fact]
		public void ArrayStatsReadEveryThreatAndFolderCounter()
		{
			be* stats = NativeHelpers.New<be>();
			stats->m_numThreats = 3;
			stats->m_pStatsThreats = Counters("Virus", 3);
			stats->m_numFolders = 2;
			stats->m_pStatsFolders = Counters("Folder", 2);
			MMArrayStats managed = new MMArrayStats(stats);
			Assert.Equal(new[] { "Virus0", "Virus1", "Virus2" }, Array.ConvertAll(managed.Threats.ToArray(), c => ((MMStatsCount)c).Name));
			Assert.Equal(11, ((MMStatsCount)managed.Folders[1]).Count);
		}

		static StatsCount* Counters(string name, int count)
		{
			StatsCount* counters = (StatsCount*)NativeHelpers.Alloc(count * sizeof(StatsCount));
			for (int i = 0; i < count; i++)
			{
				counters[i].m_dwId = i;
				counters[i].m_pName = NativeHelpers.AllocString(name + i);
				counters[i].m_count = (uint)(10 + i);
			}
			return counters;
		}

		[Fact]
		public void SearchParamsCarryTheFiltersAndLeaveEmptyStringsNull()
		{
			MessageSearchParams search = new MessageSearchParams();
			search.m_folderId = 7;
			search.m_subject = "invoice";
			search.m_fromUser = "";
			search.m_searchBlankSubject = true;
			SearchParams* native = search;
			Assert.Equal(7, native->m_folderId);
			Assert.Equal("invoice", new string(native->m_subject));
			Assert.True(native->m_fromUser == null);
			Assert.True(native->m_blankSubjectSearch);
		}
	}
}
