using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace MMWeb.Tests
{
	/// <summary>
	/// Starts both sites with ./start.sh on free loopback ports: the Array Manager stand-in with a copy
	/// of the sample data, and copies of the two site folders whose Web.config points at it. Stops
	/// them (./start.sh stop) when the test class is done.
	/// </summary>
	public class SitesFixture : IDisposable
	{
		public readonly string ConsoleUrl;
		public readonly string MailUrl;
		public readonly string Outbox;
		public readonly ushort ArrayManagerPort;
		readonly string m_work;
		readonly Dictionary<string, string> m_env = new Dictionary<string, string>();

		public SitesFixture() : this("1")
		{
		}

		/// <summary>isConfigured: the value the copies' Web.config get for it; null leaves it out.</summary>
		protected SitesFixture(string isConfigured)
		{
			string root = ArrayManagerFixture.RepoRoot;
			m_work = Path.Combine(Path.GetTempPath(), "sitestest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_work);
			string data = Path.Combine(m_work, "sample.xml");
			File.Copy(Path.Combine(root, "stubs", "ArrayManager", "sample.xml"), data);
			int arrayManagerPort = ArrayManagerFixture.FreePort();
			ArrayManagerPort = (ushort)arrayManagerPort;
			int consolePort = ArrayManagerFixture.FreePort();
			int mailPort = ArrayManagerFixture.FreePort();
			m_env["RUN_DIR"] = Path.Combine(m_work, "run");
			m_env["ARRAY_MANAGER_DATA"] = data;
			m_env["ARRAY_MANAGER_PORT"] = arrayManagerPort.ToString();
			m_env["CONSOLE_PORT"] = consolePort.ToString();
			m_env["MAIL_PORT"] = mailPort.ToString();
			m_env["CONSOLE_SITE"] = CopySite(Path.Combine(root, "003_MMWebConsole"), arrayManagerPort, isConfigured);
			m_env["MAIL_SITE"] = CopySite(Path.Combine(root, "004_MMWebMail"), arrayManagerPort, isConfigured);
			Outbox = Path.Combine(m_env["RUN_DIR"], "outbox");
			ConsoleUrl = "http://127.0.0.1:" + consolePort + "/";
			MailUrl = "http://127.0.0.1:" + mailPort + "/";
			if (RunStartScript("") != 0)
				throw new InvalidOperationException("./start.sh failed; see " + m_env["RUN_DIR"]);
		}

		/// <summary>The site folder without its sources, its Array Manager port set to the stand-in's.</summary>
		string CopySite(string site, int arrayManagerPort, string isConfigured)
		{
			string copy = Path.Combine(m_work, Path.GetFileName(site));
			CopyDirectory(site, copy);
			string config = Path.Combine(copy, "Web.config");
			if (File.Exists(config))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(config);
				XmlElement port = (XmlElement)doc.SelectSingleNode("configuration/appSettings/add[@key='arrayMgrPort']");
				if (port != null)
					port.SetAttribute("value", arrayManagerPort.ToString());
				XmlElement setting = (XmlElement)doc.SelectSingleNode("configuration/appSettings/add[@key='isConfigured']");
				if (isConfigured == null)
					setting.ParentNode.RemoveChild(setting);
				else
					setting.SetAttribute("value", isConfigured);
				doc.Save(config);
			}
			return copy;
		}

		static void CopyDirectory(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			foreach (string dir in Directory.GetDirectories(from))
			{
				string name = Path.GetFileName(dir);
				if (name != "src" && name != "obj")
					CopyDirectory(dir, Path.Combine(to, name));
			}
		}

		int RunStartScript(string arguments)
		{
			ProcessStartInfo start = new ProcessStartInfo("bash", "\"" + Path.Combine(ArrayManagerFixture.RepoRoot, "start.sh") + "\" " + arguments);
			start.UseShellExecute = false;
			foreach (KeyValuePair<string, string> pair in m_env)
				start.EnvironmentVariables[pair.Key] = pair.Value;
			using (Process process = Process.Start(start))
			{
				process.WaitForExit();
				return process.ExitCode;
			}
		}

		/// <summary>
		/// A console session signed in with that account, the tree loaded: the tree keeps the folders, day
		/// folders, servers and their services' status in the session for the other pages.
		/// </summary>
		public SiteSession SignInToConsole(string user, string password)
		{
			SiteSession console = new SiteSession(ConsoleUrl);
			console.Get("");
			console.PostBack("txtUsername", user, "txtPwd", password);
			console.Get("tree.aspx");
			return console;
		}

		/// <summary>The mail in the outbox with that subject, or null.</summary>
		public string OutboxMail(string subject)
		{
			return Directory.Exists(Outbox) ? Directory.GetFiles(Outbox).Select(File.ReadAllText).FirstOrDefault(mail => mail.Contains("Subject: " + subject + "\r\n")) : null;
		}

		/// <summary>Stops the Array Manager stand-in under the running sites.</summary>
		public void StopArrayManager()
		{
			using (Process process = Process.GetProcessById(int.Parse(File.ReadAllText(Path.Combine(m_env["RUN_DIR"], "arraymanager.pid")))))
			{
				process.Kill();
				process.WaitForExit();
			}
		}

		public void Dispose()
		{
			RunStartScript("stop");
			try
			{
				Directory.Delete(m_work, true);
			}
			catch (IOException)
			{
			}
		}
	}

	/// <summary>
	/// A browser session on one site: keeps its cookies, follows redirects, and posts a Web Forms
	/// page back with the hidden fields (__VIEWSTATE, ...) of the last page it got.
	/// </summary>
	public class SiteSession
	{
		readonly string m_baseUrl;
		readonly CookieContainer m_cookies = new CookieContainer();
		public string Html = "";
		public Uri Url;
		public WebHeaderCollection Headers;

		public SiteSession(string baseUrl)
		{
			m_baseUrl = baseUrl;
		}

		public string Get(string path)
		{
			return Send(WebRequest.CreateHttp(m_baseUrl + path), null);
		}

		/// <summary>Drops the cookie of that name: without its session cookie the site meets the next request as one whose session expired.</summary>
		public void Expire(string cookie)
		{
			m_cookies.GetCookies(new Uri(m_baseUrl))[cookie].Expired = true;
		}

		/// <summary>Posts the last page's form back to its own address with these fields added.</summary>
		public string PostBack(params string[] namesAndValues)
		{
			StringBuilder body = new StringBuilder();
			foreach (Match hidden in Regex.Matches(Html, "<input type=\"hidden\" name=\"(__[A-Z]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
				if (Array.IndexOf(namesAndValues, hidden.Groups[1].Value) % 2 != 0)
					Append(body, hidden.Groups[1].Value, WebUtility.HtmlDecode(hidden.Groups[2].Value));
			for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
				Append(body, namesAndValues[i], namesAndValues[i + 1]);
			HttpWebRequest request = WebRequest.CreateHttp(Url);
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			return Send(request, Encoding.UTF8.GetBytes(body.ToString()));
		}

		/// <summary>Posts the page back as the Web Forms control with that client id would.</summary>
		public string PostBackFrom(string target, params string[] fields)
		{
			return PostBack(new[] { "__EVENTTARGET", target, "__EVENTARGUMENT", "" }.Concat(fields).ToArray());
		}

		static void Append(StringBuilder body, string name, string value)
		{
			if (body.Length > 0)
				body.Append('&');
			body.Append(Uri.EscapeDataString(name)).Append('=').Append(Uri.EscapeDataString(value));
		}

		string Send(HttpWebRequest request, byte[] body)
		{
			request.CookieContainer = m_cookies;
			if (body != null)
			{
				using (Stream stream = request.GetRequestStream())
					stream.Write(body, 0, body.Length);
			}
			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				Url = response.ResponseUri;
				Headers = response.Headers;
				Html = reader.ReadToEnd();
			}
			return Html;
		}
	}
}
