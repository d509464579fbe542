using System.Windows;

namespace GalbeLix.DNC.UI.Forms
{
    public partial class Registration
    {
        public Registration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The details and key are stored only when the licence server accepts the key.
        /// </summary>
        private void RegisterClicked(object sender, RoutedEventArgs e)
        {
            if (!LicenseValidator.Register(NameTextBox.Text, CompanyTextBox.Text, EmailTextBox.Text, KeyTextBox.Text))
            {
                new Error("The registration key was not accepted.", ErrorType.Warning).Display();
                return;
            }

            ApplicationStatus.Default.RegistrationStatus = LicenseValidator.GetLicenseType();
            Close();
        }
    }
}
