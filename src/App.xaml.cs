/*
 * Starts the application by loading the saved language and showing a loading screen. On a worker
 * thread it imports settings and prepares the per-user data folder under AppData. Back on the UI
 * thread it chooses between a trial notice, the license dialog and the main window, and the
 * loading screen closes once the main window has loaded. A license key is accepted when its second
 * half equals the first eight hex digits of a SHA-256 hash over its first half, a fixed key and
 * the first active network adapter's hardware address.
 */
using System.Data;
using System.Windows;
using System.Security.Cryptography;
using System.Linq;
using System;
using System.Text;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using TerraAdmin.Properties;

namespace TerraAdmin
{
    public partial class App : Application
    {
        private const string SecretKey = "LICENSE_SECRET_PLACEHOLDER"; // Geheimer Schlüssel
        private LoadingScreen loadingScreen;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Sprachressource beim Start initialisieren
            string currentLanguage = TerraAdmin.Properties.Settings.Default.Language;
            // Runs first so the resource strings are in place before any window is built.
            ChangeLanguage(currentLanguage);

            // Ladebildschirm anzeigen
            loadingScreen = new LoadingScreen();
            loadingScreen.Show();

            // Migration and folder setup run off the UI thread so the loading screen stays
            // responsive; the DataPath they set is in place before the UI part below runs.
            Task.Run(() =>
            {
                try
                {
                    MigrateSettings();
                    CheckAndCopyData();
                }
                catch (Exception ex)
                {
                    // Ohne Datenordner kein Start: Fehler zeigen und beenden, statt ewig den
                    // Ladebildschirm stehen zu lassen.
                    this.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show(ex.Message, Application.Current.Resources["ErrorTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                        Shutdown();
                    });
                    return;
                }

                // Sicherstellen, dass der Code im UI-Thread ausgeführt wird
                this.Dispatcher.Invoke(() =>
                {
                    // With no key stored, the first start records the trial start and later starts
                    // measure against it; a stored key is checked against this machine instead.
                    if (string.IsNullOrEmpty(TerraAdmin.Properties.Settings.Default.LicenseKey))
                    {
                        if (!TerraAdmin.Properties.Settings.Default.IsTrialStarted)
                        {
                            // Erster Start
                            TerraAdmin.Properties.Settings.Default.TrialStartDate = DateTime.Now;
                            TerraAdmin.Properties.Settings.Default.IsTrialStarted = true;
                            TerraAdmin.Properties.Settings.Default.Save();
                            ShowTrialMessage();
                        }
                        else
                        {
                            // Trial-Version überprüfen
                            if (IsTrialExpired())
                            {
                                ShowLicenseWindow();
                                // Returning skips the main window here; ShowLicenseWindow opens it
                                // itself when the dialog succeeds.
                                return;
                            }
                            else
                            {
                                ShowTrialMessage();
                            }
                        }
                    }
                    else
                    {
                        // Lizenzschlüssel vorhanden, überprüfen
                        var macAddress = GetMacAddress();
                        if (!ValidateLicenseKey(TerraAdmin.Properties.Settings.Default.LicenseKey, macAddress))
                        {
                            ShowLicenseWindow();
                            return;
                        }
                    }

                    // Hauptfenster anzeigen
                    MainWindow mainWindow = new MainWindow();
                    mainWindow.Loaded += MainWindow_Loaded;
                    mainWindow.Show();
                });
            });
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Ladebildschirm schließen, wenn das Hauptfenster geladen ist
            loadingScreen.Close();
        }

        /// <summary>
        /// Same switch as the settings window: unknown codes fall back to German while the given
        /// code is saved.
        /// </summary>
        public void ChangeLanguage(string culture)
        {
            ResourceDictionary dict = new ResourceDictionary();

            switch (culture)
            {
                case "de-DE":
                    dict.Source = new Uri("Resources/Strings.de-DE.xaml", UriKind.Relative);
                    break;
                case "en-US":
                    dict.Source = new Uri("Resources/Strings.en-US.xaml", UriKind.Relative);
                    break;
                default:
                    dict.Source = new Uri("Resources/Strings.de-DE.xaml", UriKind.Relative);
                    break;
            }

            Application.Current.Resources.MergedDictionaries.Clear();
            Application.Current.Resources.MergedDictionaries.Add(dict);

            TerraAdmin.Properties.Settings.Default.Language = culture;
            TerraAdmin.Properties.Settings.Default.Save();
        }

        private void MigrateSettings()
        {
            // Überprüfen, ob das Upgrade erforderlich ist
            if (TerraAdmin.Properties.Settings.Default.UpgradeRequired)
            {
                // Einstellungen aus einer vorherigen Version importieren
                TerraAdmin.Properties.Settings.Default.Upgrade();
                // Cleared and saved right after Upgrade so the import runs only once for this
                // settings store.
                TerraAdmin.Properties.Settings.Default.UpgradeRequired = false;
                TerraAdmin.Properties.Settings.Default.Save();
            }
        }

        private void ShowLicenseWindow()
        {
            LicenseWindow licenseWindow = new LicenseWindow();
            if (licenseWindow.ShowDialog() == true)
            {
                MainWindow mainWindow = new MainWindow();
                mainWindow.Loaded += MainWindow_Loaded;
                mainWindow.Show();
            }
            else
            {
                // A cancelled or failed license dialog ends the application.
                Shutdown();
            }
        }

        private bool IsTrialExpired()
        {
            var startDate = TerraAdmin.Properties.Settings.Default.TrialStartDate; ;
            var timeSpan = DateTime.Now - startDate;
            // Strictly more than 30 days since the recorded start: 30.5 days elapsed counts as
            // expired, exactly 30 does not.
            return timeSpan.TotalDays > 30;
        }

        private int GetRemainingTrialDays()
        {
            var startDate = TerraAdmin.Properties.Settings.Default.TrialStartDate; ;
            var timeSpan = DateTime.Now - startDate;
            // Elapsed days are truncated to whole days: after 10.7 days this gives 30 − 10 = 20.
            return 30 - (int)timeSpan.TotalDays;
        }

        private void ShowTrialMessage()
        {
            var remainingDays = GetRemainingTrialDays();
            MessageBox.Show($"Sie verwenden eine Testversion. Sie haben noch {remainingDays} Tage verbleibend.",
                            "Testversion",
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        internal string GetMacAddress()
        {
            // Takes the first interface that is up, formatted as uppercase hex without separators;
            // yields null when none is up, which the string concatenation in ValidateLicenseKey
            // treats as empty.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                .Select(nic => nic.GetPhysicalAddress().ToString())
                .FirstOrDefault();
        }

        internal bool ValidateLicenseKey(string licenseKey, string macAddress)
        {
            // Expects 17 characters with a dash at index 8: eight characters, the dash, then eight
            // characters.
            if (licenseKey.Length != 17 || licenseKey[8] != '-')
                return false;

            var extension = licenseKey.Substring(0, 8);
            var signature = licenseKey.Substring(9, 8);

            var raw = extension + SecretKey + macAddress;

            using (var sha256 = SHA256.Create())
            {
                var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(raw));
                // BitConverter gives uppercase hex pairs joined by dashes; removing the dashes and
                // taking eight characters keeps the first four hash bytes, and the ordinal
                // comparison means a lowercase signature fails.
                var computedSignature = BitConverter.ToString(hash).Replace("-", "").Substring(0, 8);
                return signature == computedSignature;
            }
        }

        private void CheckAndCopyData()
        {
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string targetPath = Path.Combine(appDataPath, "TerraAdmin", "Data");
            string databasePath = Path.Combine(appDataPath, "TerraAdmin", "Data", "Database");

            // The bundled Data folder beside the executable is copied only when the per-user
            // folder is missing, so later starts keep the user's files.
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
                Directory.CreateDirectory(databasePath);

                string sourcePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
                CopyDirectory(sourcePath, targetPath);
            }
            // Set on every start, so a different path saved in the settings window is replaced at
            // the next launch.
            TerraAdmin.Properties.Settings.Default.DataPath = targetPath;
            TerraAdmin.Properties.Settings.Default.Save();
        }

        private void CopyDirectory(string sourceDir, string destinationDir)
        {
            var dir = new DirectoryInfo(sourceDir);

            if (!dir.Exists)
            {
                // Throws rather than creating an empty tree when the bundled folder is missing.
                throw new DirectoryNotFoundException($"Source directory does not exist or could not be found: {sourceDir}");
            }

            DirectoryInfo[] dirs = dir.GetDirectories();
            Directory.CreateDirectory(destinationDir);

            foreach (FileInfo file in dir.GetFiles())
            {
                string targetFilePath = Path.Combine(destinationDir, file.Name);
                // Overwrite is off, so an existing file with the same name makes the copy throw.
                file.CopyTo(targetFilePath, false);
            }

            foreach (DirectoryInfo subDir in dirs)
            {
                string newDestinationDir = Path.Combine(destinationDir, subDir.Name);
                // Recurses into each subfolder with the matching target path.
                CopyDirectory(subDir.FullName, newDestinationDir);
            }
        }
    }

}
