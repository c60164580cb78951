using System.Resources;

namespace xIntaller.Properties
{
	/// <summary>
	/// Strongly typed access to Properties/Resources.resx: the certificates and the WLAN profiles.
	/// </summary>
	internal class Resources
	{
		private static ResourceManager resourceMan;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new ResourceManager("xIntaller.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		internal static string eduroam
		{
			get
			{
				return ResourceManager.GetString("eduroam");
			}
		}

		internal static string eduroamXP
		{
			get
			{
				return ResourceManager.GetString("eduroamXP");
			}
		}
	}
}
