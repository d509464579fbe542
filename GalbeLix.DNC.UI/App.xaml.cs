using System.Windows;
using GalbeLix.DNC.UI.Forms;

namespace GalbeLix.DNC.UI
{
    public partial class App
    {
        /// <summary>
        /// The EULA is shown until it is accepted, and a rejection ends the program. The licence
        /// state is read once MainWindow listens for it, so its title shows the licence.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ApplicationStatus.Default.AcceptedEula = LicenseValidator.IsEulaAccepted();
            if (!ApplicationStatus.Default.AcceptedEula)
            {
                new Eula().ShowDialog();
                if (!ApplicationStatus.Default.AcceptedEula)
                {
                    Shutdown();
                    return;
                }
            }

            MainWindow = new MainWindow();
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            ApplicationStatus.Default.RegistrationStatus = LicenseValidator.GetLicenseType();
            MainWindow.Show();
        }
    }
}
