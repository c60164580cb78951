// Stand-in for the Managed Wifi API (namespace NativeWifi), the wrapper over the Windows wireless
// service, which this machine lacks. Only the members that MainForm calls. Its state is the folder
// named by the environment variable WLAN_INTERFACES: each folder in it is one wireless interface,
// and each profile is a file <profile name>.xml in that folder.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace NativeWifi
{
	public static class Wlan
	{
		public enum WlanProfileFlags
		{
			AllUser = 0
		}

		public struct WlanProfileInfo
		{
			public string profileName;
		}
	}

	public class WlanClient
	{
		public WlanClient()
		{
			string folder = Environment.GetEnvironmentVariable("WLAN_INTERFACES");
			if (folder == null || !Directory.Exists(folder))
			{
				throw new InvalidOperationException("The wireless service is not running.");
			}
			this.Interfaces = Directory.GetDirectories(folder).Select(path => new WlanInterface(path)).ToArray();
		}

		public WlanInterface[] Interfaces { get; private set; }

		public class WlanInterface
		{
			private string folder;

			internal WlanInterface(string folder)
			{
				this.folder = folder;
			}

			public Wlan.WlanProfileInfo[] GetProfiles()
			{
				return Directory.GetFiles(this.folder, "*.xml").Select(path => new Wlan.WlanProfileInfo { profileName = Path.GetFileNameWithoutExtension(path) }).ToArray();
			}

			public void DeleteProfile(string profileName)
			{
				File.Delete(Path.Combine(this.folder, profileName + ".xml"));
			}

			public void SetProfile(Wlan.WlanProfileFlags flags, string profileXml, bool overwrite)
			{
				XElement profile = XDocument.Parse(profileXml).Root;
				string path = Path.Combine(this.folder, profile.Element(profile.Name.Namespace + "name").Value + ".xml");
				if (!overwrite && File.Exists(path))
				{
					throw new InvalidOperationException("The profile already exists.");
				}
				File.WriteAllText(path, profileXml);
			}
		}
	}
}
