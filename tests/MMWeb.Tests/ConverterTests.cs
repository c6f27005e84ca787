using LantaLia.RPCClient;
using MMWebInterface;
using Xunit;

namespace MMWeb.Tests
{
	/// <summary>001's converter of search filters to the native structure the client takes (the converters from
	/// native structures are taken by the manager tests).</summary>
	public unsafe class ConverterTests
	{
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
