/*
 * Checks for and adds certificates in the local machine's trusted root store, with each
 * CertInstaller tied to one subject name and one embedded resource. Callers query IsInstalled
 * first and call Install only when it reports false. Both methods turn any exception into a false
 * result.
 */
using System.Security.Cryptography.X509Certificates;

namespace xIntaller
{
	internal class CertInstaller
	{
		private string certificateName;

		private string certificateResourceName;

		private StoreName certificateStore = StoreName.Root;

		private StoreLocation certificateLocation = StoreLocation.LocalMachine;

		public CertInstaller(string certName, string resourceName)
		{
			this.certificateName = certName;
			this.certificateResourceName = resourceName;
		}

		public bool IsInstalled()
		{
			bool result;
			try
			{
				X509Store x509Store = new X509Store(this.certificateStore, this.certificateLocation);
				x509Store.Open(OpenFlags.ReadOnly);
				foreach (X509Certificate2 certificate in x509Store.Certificates)
				{
					// The match is an exact, case-sensitive comparison with the full distinguished
					// name as the store formats it, so a different order or spacing counts as
					// absent.
					if (certificate.Subject == this.certificateName)
					{
						x509Store.Close();
						return true;
					}
				}
				x509Store.Close();
				result = false;
			}
			catch
			{
				result = false;
			}
			return result;
		}

		public bool Install()
		{
			bool result;
			try
			{
				X509Store x509Store = new X509Store(this.certificateStore, this.certificateLocation);
				x509Store.Open(OpenFlags.ReadWrite);
				// The resource is looked up by name and cast to a byte array, and any failure here
				// makes Install return false.
				byte[] certificateData = (byte[])xIntaller.Properties.Resources.ResourceManager.GetObject(this.certificateResourceName);
				X509Certificate2 x509Certificate = new X509Certificate2(certificateData);
				x509Store.Add(x509Certificate);
				x509Store.Close();
				result = true;
			}
			catch
			{
				result = false;
			}
			return result;
		}
	}
}
