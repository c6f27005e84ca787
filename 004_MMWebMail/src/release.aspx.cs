/*
 * Releases one quarantined message named by a link's query string. Page_Load reads serverID and
 * messageName, or their short forms sid and mn. It decodes the code parameter with messageName as
 * the key, then splits the result with getParams. Each field is taken under its long name or, when
 * that is empty, its short one. UnblockMessage then asks DataSource to release the message and
 * reports the result, sending any error to Error.aspx.
 */
namespace MMWebMail
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	/// Summary description for unblockMessage.
	/// </summary>
	public class Release : MMPage
	{
		protected System.Web.UI.WebControls.Label messageProperties;
		protected string blockNumber, folderID, timeLogged, serverID, recipient,	edition;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected string messageName;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			serverID = Request["serverID"];
			if (serverID == null || serverID.Length == 0)
			{
				serverID = Request["sid"];
			}
			messageName = Request["messageName"];
			if (messageName == null || messageName.Length == 0)
			{
				messageName = Request["mn"];
			}
			// Page_Load has no catch, so a missing code or messageName makes decode throw out of
			// the page.
			string code = Request["code"];

			code = decode(code, messageName);

			System.Collections.Hashtable paramq = getParams(code);

			blockNumber = (string)paramq["blockNumber"];
			if (blockNumber == null || blockNumber.Length == 0)
			{
				blockNumber = (string)paramq["bn"];
			}
			folderID = (string)paramq["folderID"];
			if (folderID == null || folderID.Length == 0)
			{
				folderID = (string)paramq["fid"];
			}
			timeLogged = (string)paramq["timeLogged"];
			if (timeLogged == null || timeLogged.Length == 0)
			{
				timeLogged = (string)paramq["tl"];
			}
			recipient = (string)paramq["recipient"];
			if (recipient == null || recipient.Length == 0)
			{
				recipient = (string)paramq["r"];
			}
			edition = (string)paramq["edition"];
			if (edition == null || edition.Length == 0)
			{
				edition = (string)paramq["e"];
			}
			
			UnblockMessage();
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void UnblockMessage()
		{
			try
			{
				// A CurrentUser name stored in the session is used in place of the signed-in
				// identity.
				string m_user = Session["CurrentUser"] == null ? User.Identity.Name : Session["CurrentUser"].ToString();
				DataSource ds = DataSource.GetDataSource(Session);
				ds.ReleaseMessage(m_user, messageName, edition, serverID, folderID, blockNumber, timeLogged, recipient);
				messageProperties.Text = "The message has been released.";
			}
			catch ( Exception x)
			{
				Session["errorMessage"] = x.Message;
				Response.Redirect("Error.aspx");
			}
		}

		static string decode(string s, string key)
		{
			// Maps '-' and '*' back to '/' and '+' before Base64 decoding, so "ab-c*" becomes
			// "ab/c+". It then runs RC4 keyed by the message name, where the XOR makes encrypt
			// undo the encoding.
			s = s.Replace('-', '/');
			s = s.Replace('*', '+');
			byte[] b = System.Convert.FromBase64String(s);
			RC4 rc = new RC4();
			rc.init(key);
			byte[] t = rc.encrypt(b);
			System.Text.StringBuilder r = new System.Text.StringBuilder();
			foreach (byte x in t)
			{
				r.Append((char)x);
			}
			return r.ToString();
		}


		static void convertUrlEncoding(ref string s)
		{
			// Entity replacements come first. Then each %XX escape becomes one char, so "%41"
			// becomes "A", while "%%" keeps a single "%".
			s = s.Replace("&quot;", @"""");
			s = s.Replace("&amp;", "&");
			s = s.Replace("&lt;", "<");
			s = s.Replace("&gt;", ">");
			int i = 0;
			// A bad hex pair throws FormatException. That stops decoding at that point, and the
			// changes made before it are kept because s is passed by ref.
			try
			{
				while ((i = s.IndexOf("%", i)) != -1)
				{
					if (s[i] == '%')
					{
						if (s[i + 1] == '%')
						{
							s = s.Remove(i + 1, 1);
							i++;
						}
						else
						{
							string t = "";
							t += s[i + 1];
							t += s[i + 2];
							char c = System.Convert.ToChar(System.Convert.ToByte(t, 16));
							s = s.Remove(i, 3);
							s = s.Insert(i, c.ToString());
							i++;
						}
					}
				}
			}
			catch (FormatException )
			{
			}
		}


		static System.Collections.Hashtable getParams(string s)
		{
			string[] results = s.Split(new char[] { '&' });

			System.Collections.Hashtable result = new System.Collections.Hashtable();
			foreach (string p in results)
			{
				// Only the first '=' splits, so a value may contain more of them. Decoding happens
				// after the split on '&', so "%26" yields '&' inside a value. A part without '='
				// maps to an empty string, and a repeated key keeps its last value.
				int i = p.IndexOf("=");
				if (i == -1)
				{
					result[p] = "";
				}
				else
				{
					string u = p.Substring(0, i);
					string v = p.Substring(i+1);
					convertUrlEncoding(ref u);
					convertUrlEncoding(ref v);
					result[u] = v;
				}
			}
			return result;
		}
	}
}
