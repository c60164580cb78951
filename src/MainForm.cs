/*
 * Runs a one-click network setup. The constructor registers a loader for assemblies embedded in
 * this assembly's resources. The install button then ensures three certificates through
 * CertInstaller and writes a wireless profile for all users on every WLAN interface. Progress and
 * failures go to a read-only log box, and a failed certificate step does not stop the profile
 * step.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace xIntaller
{
	public class MainForm : Form
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		public MainForm()
		{
			ResolveEventHandler resolveEventHandler = delegate(object sender, ResolveEventArgs args)
			{
				string resourceName = new AssemblyName(args.Name).Name + ".dll";
				string manifestResourceName = Array.Find<string>(this.GetType().Assembly.GetManifestResourceNames(), (string element) => element.EndsWith(resourceName));
				if (manifestResourceName == null)
				{
					return null;
				}
				byte[] assemblyBytes;
				using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(manifestResourceName))
				{
					assemblyBytes = new byte[manifestResourceStream.Length];
					manifestResourceStream.Read(assemblyBytes, 0, assemblyBytes.Length);
				}
				return Assembly.Load(assemblyBytes);
			};
			AppDomain.CurrentDomain.AssemblyResolve += resolveEventHandler;
			this.InitializeComponent();
		}

		private void btnInstallProfile_Click(object sender, EventArgs e)
		{
			this.btnInstallProfile.Enabled = false;
			this.logBox.SuspendLayout();
			this.logBox.Text = "Start...\r\n\r\nInstalacja certyfikatu... ";
			CertInstaller univCaInstaller = new CertInstaller("CN=univ-CA, DC=univ, DC=peltara", "univ_ca");
			CertInstaller usCaInstaller = new CertInstaller("E=pki@campus.example, CN=Uniwersytet Peltaraski - CA ROOT, OU=US MIVETRA, O=Uniwersytet Peltaraski, L=Peltara, S=Zachodniopomorskie, C=PL", "us_ca");
			CertInstaller usRadiusServerInstaller = new CertInstaller("E=pki@campus.example, CN=Uniwersytet Peltaraski - Radius Server, OU=US MIVETRA, O=Uniwersytet Peltaraski, S=Zachodniopomorskie, C=PL", "us_radius_server");
			// Each installer is checked first and installed only when absent. The new call sits
			// left of && so it still runs after an earlier failure, and the flag then stays false.
			bool certificatesInstalled = univCaInstaller.IsInstalled() || univCaInstaller.Install();
			certificatesInstalled = (usCaInstaller.IsInstalled() || usCaInstaller.Install()) && certificatesInstalled;
			certificatesInstalled = (usRadiusServerInstaller.IsInstalled() || usRadiusServerInstaller.Install()) && certificatesInstalled;
			if (certificatesInstalled)
			{
				this.logBox.AppendText("certyfikat zainstalowany poprawnie.\r\n\r\n");
			}
			else
			{
				this.logBox.AppendText("\r\n\r\nWystąpił problem z instalacją certyfikatu. Poprawna konfiguracja połączenia nie jest możliwa. Skontaktuj się z administratorem.\r\n\r\n");
			}
			this.AddWifiProfile();
			this.logBox.AppendText("Koniec konfiguracji");
			this.logBox.ResumeLayout();
			// Both buttons share one location, so hiding one and showing the other swaps them in
			// place.
			this.btnInstallProfile.Enabled = this.btnInstallProfile.Visible = false;
			this.btnClose.Visible = true;
		}

		private bool AddWifiProfile()
		{
			this.logBox.AppendText("Tworzenie profilu dla połączenia bezprzewodowego... ");
			bool result;
			try
			{
				string profileXml;
				if (this.IsOSWindowsXP())
				{
					profileXml = xIntaller.Properties.Resources.eduroamXP;
				}
				else
				{
					profileXml = xIntaller.Properties.Resources.eduroam;
				}
				NativeWifi.WlanClient wlanClient = new NativeWifi.WlanClient();
				foreach (NativeWifi.WlanClient.WlanInterface wlanInterface in wlanClient.Interfaces)
				{
					foreach (NativeWifi.Wlan.WlanProfileInfo wlanProfileInfo in wlanInterface.GetProfiles())
					{
						// The profile is removed from every interface before any new one is
						// written, and SetProfile is then called with overwrite set.
						if (wlanProfileInfo.profileName == "eduroam")
						{
							wlanInterface.DeleteProfile("eduroam");
						}
					}
				}
				foreach (NativeWifi.WlanClient.WlanInterface wlanInterface in wlanClient.Interfaces)
				{
					wlanInterface.SetProfile(NativeWifi.Wlan.WlanProfileFlags.AllUser, profileXml, true);
				}
				this.logBox.AppendText("profil połączenia utworzony poprawnie.\r\n\r\n");
				result = true;
			}
			catch
			{
				this.logBox.AppendText("\r\n\r\nWystąpił problem przy tworzeniu profilu połączenia bezprzewodowego. Upewnij się, że system posiada przynajmniej jeden inferfejs sieci bezprzewodowej. W razie potrzeby skontaktuj się z administratorem.\r\n\r\n");
				result = false;
			}
			return result;
		}

		private bool IsOSWindowsXP()
		{
			OperatingSystem osversion = Environment.OSVersion;
			// Version 5.1 or 5.2 gives true, while 5.0 or any other major version, such as 6.1,
			// gives false.
			return osversion.Version.Major == 5 && osversion.Version.Minor != 0;
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			base.Close();
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
			this.btnInstallProfile = new Button();
			this.logBox = new TextBox();
			this.btnClose = new Button();
			this.pictureBox1 = new PictureBox();
			((ISupportInitialize)this.pictureBox1).BeginInit();
			base.SuspendLayout();
			this.btnInstallProfile.Location = new Point(12, 340);
			this.btnInstallProfile.Name = "btnInstallProfile";
			this.btnInstallProfile.Size = new Size(100, 40);
			this.btnInstallProfile.TabIndex = 0;
			this.btnInstallProfile.Text = "Skonfiguruj połączenie";
			this.btnInstallProfile.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.btnInstallProfile.UseVisualStyleBackColor = true;
			this.btnInstallProfile.Click += this.btnInstallProfile_Click;
			this.logBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.logBox.Location = new Point(12, 118);
			this.logBox.Multiline = true;
			this.logBox.Name = "logBox";
			this.logBox.ReadOnly = true;
			this.logBox.Size = new Size(440, 216);
			this.logBox.TabIndex = 1;
			this.logBox.Text = resources.GetString("logBox.Text");
			this.btnClose.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.btnClose.Cursor = Cursors.Default;
			this.btnClose.Location = new Point(12, 340);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(100, 40);
			this.btnClose.TabIndex = 5;
			this.btnClose.Text = "Zakończ";
			this.btnClose.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Visible = false;
			this.btnClose.Click += this.btnClose_Click;
			this.pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
			this.pictureBox1.Location = new Point(12, 12);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(440, 100);
			this.pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 6;
			this.pictureBox1.TabStop = false;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(464, 392);
			base.Controls.Add(this.pictureBox1);
			base.Controls.Add(this.logBox);
			base.Controls.Add(this.btnInstallProfile);
			base.Controls.Add(this.btnClose);
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			base.Icon = (Icon)resources.GetObject("$this.Icon");
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "MainForm";
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Konfigurator połączenia";
			((ISupportInitialize)this.pictureBox1).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private IContainer components;
		private Button btnInstallProfile;
		private TextBox logBox;
		private Button btnClose;
		private PictureBox pictureBox1;
	}
}
