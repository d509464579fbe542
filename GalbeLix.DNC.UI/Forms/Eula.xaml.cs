/*
 * Loads the license text embedded in the assembly, shows it, and records the user's choice in
 * ApplicationStatus.Default.AcceptedEula before closing; accepting also writes a license file
 * stamped with today's date.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace GalbeLix.DNC.UI.Forms
{
	public partial class Eula
	{
		public Eula()
		{
			using (var sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("GalbeLix.DNC.UI.Resources.License Agreement.txt")))
			{
				LicenseAgreement = sr.ReadToEnd();
			}
			// LicenseAgreement is getter-only and raises no change event, so it is filled before
			// the window becomes its own DataContext.
			DataContext = this; 
			InitializeComponent();
		}

		public string LicenseAgreement { get; }

		private void RejectClicked(object sender, RoutedEventArgs e)
		{
			ApplicationStatus.Default.AcceptedEula = false;
			Close();
		}

		private void AcceptClicked(object sender, RoutedEventArgs e)
		{
			LicenseValidator.CreateLicenseFile(DateTime.Today.ToShortDateString(), string.Empty, string.Empty, string.Empty, string.Empty, AppSettings.Version);
			ApplicationStatus.Default.AcceptedEula = true;
			Close();
		}
	}
}
