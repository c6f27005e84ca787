// Stands in for the IIS metabase: the web server's store of virtual directories, each with its
// physical path, authentication flags (1 anonymous, 4 Windows/NTLM) and session timeout in
// minutes. The data live in one small XML file: the MMWEB_IIS_METABASE environment variable
// names it; otherwise stubs/IIS/metabase.xml is looked for upwards from the program's folder.
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace IIS
{
	public class VirtualDirectory
	{
		public string Name;
		public string Path;
		public long AuthFlags;
		public int TimeoutMinutes;
	}

	public static class Metabase
	{
		public const string PathVariable = "MMWEB_IIS_METABASE";

		public static string FilePath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable(PathVariable);
				if (path != null && path.Length > 0)
					return path;
				for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
				{
					path = System.IO.Path.Combine(dir.FullName, "stubs", "IIS", "metabase.xml");
					if (File.Exists(path))
						return path;
				}
				throw new FileNotFoundException("IIS metabase file not found; set " + PathVariable + ".");
			}
		}

		public static VirtualDirectory Read(string name)
		{
			string file = FilePath;
			XmlElement node = Find(Load(file), name);
			VirtualDirectory dir = new VirtualDirectory();
			dir.Name = name;
			string root = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(file)), "..", "..");
			dir.Path = System.IO.Path.GetFullPath(System.IO.Path.Combine(root, node.GetAttribute("path")));
			dir.AuthFlags = long.Parse(node.GetAttribute("authFlags"), CultureInfo.InvariantCulture);
			dir.TimeoutMinutes = int.Parse(node.GetAttribute("timeout"), CultureInfo.InvariantCulture);
			return dir;
		}

		/// <summary>Writes a virtual directory's authentication flags and timeout.</summary>
		public static void Write(VirtualDirectory dir)
		{
			string file = FilePath;
			XmlDocument doc = Load(file);
			XmlElement node = Find(doc, dir.Name);
			node.SetAttribute("authFlags", dir.AuthFlags.ToString(CultureInfo.InvariantCulture));
			node.SetAttribute("timeout", dir.TimeoutMinutes.ToString(CultureInfo.InvariantCulture));
			doc.Save(file);
		}

		static XmlDocument Load(string file)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			return doc;
		}

		static XmlElement Find(XmlDocument doc, string name)
		{
			foreach (XmlElement node in doc.SelectNodes("metabase/virtualDirectory"))
			{
				if (string.Equals(node.GetAttribute("name"), name, StringComparison.OrdinalIgnoreCase))
					return node;
			}
			throw new ArgumentException("No virtual directory named " + name + " in the IIS metabase.");
		}
	}
}
