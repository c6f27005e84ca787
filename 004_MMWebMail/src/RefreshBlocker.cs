/*
 * Detects a resubmitted post by comparing a counter kept in the session with a token kept in the
 * page's view state. Each fresh request bumps the counter and stores counter+1 as the token. A
 * post whose token is not above the counter counts as a refresh and sets BlockControlEvents.
 */
namespace MMWebMail
{
	using System.Web.UI;
	using System.Web.SessionState;

	public class RefreshBlocker
	{
		HttpSessionState session;
		StateBag viewState;
        bool blockControlEvents;
		public RefreshBlocker(System.Web.SessionState.HttpSessionState pageSession, System.Web.UI.StateBag pageViewState)
		{
			session = pageSession;
			viewState = pageViewState;
		}

		public void SetupNewBlockRefresh()
		{
			if (session["BlockRefresh"] == null)
				session["BlockRefresh"] = 0;
			else	
				session["BlockRefresh"] = (int)session["BlockRefresh"] + 1;

			viewState["BlockRefresh"] = (int)session["BlockRefresh"] + 1;
		}

		void RestoreBlockRefresh()
		{
			if (session["BlockRefresh"] == null)
				session["BlockRefresh"] = 0;
			viewState["BlockRefresh"] = (int)session["BlockRefresh"] + 1;
		}

		bool PageIsBeingRefreshed()
		{
			if (session["BlockRefresh"] == null)
				return false;
			if (viewState["BlockRefresh"] == null)
				return false;
			// Example: the first setup leaves the session counter at 0 and the token at 1. The
			// next post sees 1 <= 0, which is false, so the counter becomes 1 and the token 2.
			// Resending the older post with token 1 gives 1 <= 1, which is a refresh.
			return (int)viewState["BlockRefresh"] <= (int)session["BlockRefresh"];
		}

		/// <summary>
		/// Call CheckForPageRefresh() and only process events if BlockControlEvents!=True
		/// </summary>
		public void CheckForPageRefresh()
		{
			if (PageIsBeingRefreshed())
			{
				RestoreBlockRefresh();
				blockControlEvents = true;
			}
			else
			{
				SetupNewBlockRefresh();
				blockControlEvents = false;
			}
		}

		public bool BlockControlEvents
		{
			get
			{
				return blockControlEvents;
			}
		}
	}
}
