/*
 * Asks for a licence key and shows the network address the key is bound to. OK checks the key
 * with App.ValidateLicenseKey against this machine's address; only a valid key is stored in the
 * settings and closes the dialog with true. Cancel closes it with false.
 */
using System.Windows;
using TerraAdmin.Properties;

namespace TerraAdmin
{
    public partial class LicenseWindow : Window
    {
        public LicenseWindow()
        {
            InitializeComponent();
            MacAddressTextBox.Text = ((App)Application.Current).GetMacAddress();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            var app = (App)Application.Current;
            string key = LicenseKeyTextBox.Text;

            // Ein ungültiger oder leerer Schlüssel lässt den Dialog offen
            if (!app.ValidateLicenseKey(key, app.GetMacAddress()))
            {
                MessageBox.Show(Application.Current.Resources["InvalidLicenseKeyMessage"].ToString(),
                                Application.Current.Resources["ErrorTitle"].ToString(),
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            Settings.Default.LicenseKey = key;
            Settings.Default.Save();
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
