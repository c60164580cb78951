/*
 * Drives MainForm through its buttons and checks three results: the log text, the certificates in
 * the local machine's trusted root store, and the profile files under a temporary folder named by
 * WLAN_INTERFACES. xUnit builds a new instance for each test, so each test gets its own folder.
 * Dispose then clears the variable, deletes that folder and removes every root certificate whose
 * subject matches an entry of Certificates.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using xIntaller.Properties;
using Xunit;

namespace xIntaller.Tests
{
	// One class: the tests share the machine's certificate store and WLAN_INTERFACES.
	public class MainFormTests : IDisposable
	{
		/// <summary>
		/// Pairs: each even entry is a certificate's exact Subject string, and the next entry is
		/// its resource name for CertInstaller.
		/// </summary>
		private static readonly string[] Certificates =
		{
			"CN=univ-CA, DC=univ, DC=peltara", "univ_ca",
			"E=pki@campus.example, CN=Uniwersytet Peltaraski - CA ROOT, OU=US MIVETRA, O=Uniwersytet Peltaraski, L=Peltara, S=Zachodniopomorskie, C=PL", "us_ca",
			"E=pki@campus.example, CN=Uniwersytet Peltaraski - Radius Server, OU=US MIVETRA, O=Uniwersytet Peltaraski, S=Zachodniopomorskie, C=PL", "us_radius_server",
		};

		/// <summary>
		/// Unique per instance, and created only by tests that need interfaces.
		/// </summary>
		private string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

		public void Dispose()
		{
			// Unset so a following test sees no wireless interfaces unless it sets its own folder.
			Environment.SetEnvironmentVariable("WLAN_INTERFACES", null);
			if (Directory.Exists(this.folder))
			{
				Directory.Delete(this.folder, true);
			}
			X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
			store.Open(OpenFlags.ReadWrite);
			// Matches by the exact Subject string, so root certificates with other subjects stay.
			foreach (X509Certificate2 certificate in store.Certificates.Cast<X509Certificate2>().Where(c => Certificates.Contains(c.Subject)).ToList())
			{
				store.Remove(certificate);
			}
			store.Close();
		}

		/// <summary>
		/// Returns the log right after the click, so the test relies on the button's work finishing
		/// within the click handler.
		/// </summary>
		private static string Configure(MainForm form)
		{
			form.Show();
			((Button)form.Controls["btnInstallProfile"]).PerformClick();
			return form.Controls["logBox"].Text;
		}

		[Fact]
		public void StartShowsTheTextFromItsResources()
		{
			// Selects the Polish resources, which hold the asserted text.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("pl-PL");
			using (MainForm form = new MainForm())
			{
				Assert.Contains("Skonfiguruj połączenie", form.Controls["logBox"].Text);
			}
		}

		[Fact]
		public void ConfigureInstallsCertificatesAndWritesProfileToEveryInterface()
		{
			// wlan0 starts empty; wlan1 already holds an eduroam profile and an unrelated one.
			Directory.CreateDirectory(Path.Combine(this.folder, "wlan0"));
			Directory.CreateDirectory(Path.Combine(this.folder, "wlan1"));
			File.WriteAllText(Path.Combine(this.folder, "wlan1", "eduroam.xml"), "<old/>");
			File.WriteAllText(Path.Combine(this.folder, "wlan1", "home.xml"), "<home/>");
			Environment.SetEnvironmentVariable("WLAN_INTERFACES", this.folder);
			Version os = Environment.OSVersion.Version;
			// Version 5.1 or 5.2 picks eduroamXP; 5.0 and 6.x or later pick eduroam.
			string profile = os.Major == 5 && os.Minor != 0 ? Resources.eduroamXP : Resources.eduroam;
			using (MainForm form = new MainForm())
			{
				string log = Configure(form);
				Assert.Contains("certyfikat zainstalowany poprawnie", log);
				Assert.Contains("profil połączenia utworzony poprawnie", log);
				Assert.EndsWith("Koniec konfiguracji", log);
				Assert.False(form.Controls["btnInstallProfile"].Visible);
				Assert.True(form.Controls["btnClose"].Visible);
			}
			for (int i = 0; i < Certificates.Length; i += 2)
			{
				Assert.True(new CertInstaller(Certificates[i], Certificates[i + 1]).IsInstalled(), Certificates[i]);
			}
			Assert.Equal(profile, File.ReadAllText(Path.Combine(this.folder, "wlan0", "eduroam.xml")));
			Assert.Equal(profile, File.ReadAllText(Path.Combine(this.folder, "wlan1", "eduroam.xml")));
			// The unrelated profile must survive the overwrite.
			Assert.Equal("<home/>", File.ReadAllText(Path.Combine(this.folder, "wlan1", "home.xml")));
		}

		[Fact]
		public void ConfigureWithoutWirelessServiceLogsTheErrorAndFinishes()
		{
			// With no folder the wireless client's constructor throws, yet the log must still end
			// normally.
			Environment.SetEnvironmentVariable("WLAN_INTERFACES", null);
			using (MainForm form = new MainForm())
			{
				string log = Configure(form);
				Assert.Contains("Wystąpił problem przy tworzeniu profilu połączenia bezprzewodowego", log);
				Assert.EndsWith("Koniec konfiguracji", log);
			}
		}

		[Fact]
		public void CertInstallerNeedsAByteArrayResourceAndTheExactSubject()
		{
			// "eduroam" is a string resource, not certificate bytes, so Install fails.
			Assert.False(new CertInstaller(Certificates[0], "eduroam").Install());
			Assert.True(new CertInstaller(Certificates[0], Certificates[1]).Install());
			Assert.True(new CertInstaller(Certificates[0], Certificates[1]).IsInstalled());
			// Same components in reverse order do not match.
			Assert.False(new CertInstaller("DC=peltara, DC=univ, CN=univ-CA", Certificates[1]).IsInstalled());
		}

		[Fact]
		public void CloseClosesTheForm()
		{
			// No using block: clicking Close disposes the form itself.
			MainForm form = new MainForm();
			form.Show();
			// PerformClick does nothing on a hidden button, so it is made visible first.
			form.Controls["btnClose"].Visible = true;
			((Button)form.Controls["btnClose"]).PerformClick();
			Assert.True(form.IsDisposed);
		}
	}
}
