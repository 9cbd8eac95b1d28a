/*
 * Lets the user edit stored settings and roll the working year forward or back. Rolling forward
 * copies the live SQLite file into Backup under the year being closed, compacts the live file,
 * then raises the year. Resetting copies that backup back over the live file and deletes it. Both
 * paths save through SaveSettings, which reads from the controls, so the year text box must hold
 * the new year before saving. UpdateButtonStates enables the reset button only when Backup holds a
 * file for the year before the current one.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using TerraAdmin.Properties;
using System.Windows.Shapes;


namespace TerraAdmin
{
    /// <summary>
    /// Interaktionslogik für SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public event Action<string, bool> SettingsChanged;
        /// <summary>
        /// Built when the window is created, from the data path stored at that moment; the reset
        /// handler closes its connection before overwriting the database file and reopens it
        /// afterwards.
        /// </summary>
        private DatabaseManager dbManager = new DatabaseManager(System.IO.Path.Combine(Settings.Default.DataPath, "Database", "TerraAdminDB.sqlite"));
        /// <summary>
        /// Working year shown in tbyear; only the roll-forward and reset handlers change it, and
        /// SaveSettings persists it through the text box.
        /// </summary>
        private int currentYear;
        /// <summary>
        /// Data path captured on load; backup lookups use it, while SaveSettings stores the text
        /// box value instead.
        /// </summary>
        private string dataPath;

        public SettingsWindow()
        {
            InitializeComponent();
            LoadSettings();
        }

        private void LoadSettings()
        {
            // Load settings from Settings.Default
            textBoxdata.Text = Settings.Default.DataPath;
            tbyear.Text = Settings.Default.Year.ToString();
            currentYear = Settings.Default.Year;
            InsertEmptyPageCheckBox.IsChecked = Settings.Default.InsertEmptyPage;
            TransferDayComboBox.SelectedItem = Settings.Default.TransferDay.ToString();
            TransferMonthComboBox.SelectedItem = Settings.Default.TransferMonth.ToString();
            dataPath = Settings.Default.DataPath;

            // Populate TransferDayComboBox with values from 1 to 31
            for (int i = 1; i <= 31; i++)
            {
                // Items are strings, so selection works by matching the setting converted to text,
                // e.g. a stored day 5 selects "5".
                TransferDayComboBox.Items.Add(i.ToString());
            }

            // Populate TransferMonthComboBox with values from 1 to 12
            for (int i = 1; i <= 12; i++)
            {
                TransferMonthComboBox.Items.Add(i.ToString());
            }

            // Check if TransferDay and TransferMonth are greater than 0
            if (Settings.Default.TransferDay > 0)
            {
                // Applied after the lists are filled so the string has an item to match; a stored
                // 0 leaves no day selected.
                TransferDayComboBox.SelectedItem = Settings.Default.TransferDay.ToString();
            }

            if (Settings.Default.TransferMonth > 0)
            {
                TransferMonthComboBox.SelectedItem = Settings.Default.TransferMonth.ToString();
            }

            UpdateButtonStates();
        }

        private void UpdateButtonStates()
        {
            // Looks for the file PerformYearChange wrote when rolling into the current year: at
            // working year Y+1 it checks Backup/Y.sqlite.
            string backupFile = System.IO.Path.Combine(dataPath, "Backup", (currentYear - 1) + ".sqlite");
            buttonzuruecksetzen.IsEnabled = File.Exists(backupFile);
        }

        private void btnyear_Click(object sender, RoutedEventArgs e)
        {
            // With clock year N, rolling is allowed while the working year is N+1 or lower, so the
            // furthest reachable year is N+2.
            if (currentYear < DateTime.Now.Year + 2) // Einschränkung der Jahreseinstellung auf einen Wert, der 2 Jahre im Voraus liegt
            {
                var message = Application.Current.Resources["ConfirmYearChangeMessage"].ToString();
                var title = Application.Current.Resources["ConfirmationTitle"].ToString();
                var result = MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Warning);

                if (result == MessageBoxResult.Yes)
                {
                    // The backup is named after the year being closed before the counter moves,
                    // which is the name the reset handler later looks for. Without a backup the
                    // year stays as it is.
                    if (!PerformYearChange(currentYear)) return;
                    currentYear++;
                    tbyear.Text = currentYear.ToString();
                    // Saving after tbyear is updated persists the new year, because SaveSettings
                    // parses the text box rather than the field.
                    SaveSettings();
                    MessageBox.Show(Application.Current.Resources["YearChangeSuccessMessage"].ToString(), title, MessageBoxButton.OK, MessageBoxImage.Information);
                    // Re-evaluated now that Backup holds the file for the year just closed.
                    UpdateButtonStates();
                }
            }
            else
            {
                var message = Application.Current.Resources["YearChangeFutureLimitMessage"].ToString();
                var title = Application.Current.Resources["ConfirmationTitle"].ToString();
                MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// The parameter hides the field and names the year being closed. Two copies are made
        /// before compaction, one into Backup named by that year and one beside the live file with
        /// a .backup suffix, each replacing an older file of the same name. A failure is shown and
        /// gives false.
        /// </summary>
        private bool PerformYearChange(int currentYear)
        {
         try
         {
            string currentYearOriginalFile = System.IO.Path.Combine(TerraAdmin.Properties.Settings.Default.DataPath, "Database", "TerraAdminDB.sqlite");
            string backupFolder = System.IO.Path.Combine(dataPath, "Backup");
            string backupFile = $"{backupFolder}/{currentYear}.sqlite";
            string backupAsActive = currentYearOriginalFile + ".backup";

            // Sicherstellen, dass der Ordner existiert
            Directory.CreateDirectory(backupFolder);

            // Sichern, dann Öffnen und Verdichten der Datenbank
            File.Copy(currentYearOriginalFile, backupFile, true);
            File.Copy(currentYearOriginalFile, backupAsActive, true);

            // VACUUM rewrites the live file compactly and ANALYZE refreshes query-planner
            // statistics; running them after the copies keeps both copies identical to the
            // database as it was before the roll.
            using (var connection = new SQLiteConnection($"Data Source={currentYearOriginalFile};Version=3;"))
            {
               connection.Open();
               using (var command = new SQLiteCommand(connection))
               {
                   command.CommandText = "VACUUM;";
                   command.ExecuteNonQuery();
                   command.CommandText = "ANALYZE;";
                   command.ExecuteNonQuery();
               }
            }
            // Shows the closed year; the caller overwrites it with the incremented year right
            // after this returns.
            tbyear.Text = currentYear.ToString();
            return true;
         }
         catch (Exception ex)
         {
            MessageBox.Show(ex.Message, Application.Current.Resources["ErrorTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
         }
        }

        private void buttonzuruecksetzen_Click(object sender, RoutedEventArgs e)
        {
            var message = Application.Current.Resources["ConfirmYearResetMessage"].ToString();
            var title = Application.Current.Resources["ConfirmationTitle"].ToString();
            var result = MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    // Requires the working year to be at least clock year N, so a reset can bring
                    // it down to N−1 at the lowest.
                    if (currentYear > DateTime.Now.Year - 1) // Zurücksetzen höchstens bis zum Vorjahr
                    {
                        string backupFile = System.IO.Path.Combine(dataPath, "Backup", (currentYear - 1) + ".sqlite");
                        if (File.Exists(backupFile))
                        {
                            // Closed first so the connection does not hold the database file while
                            // it is overwritten.
                            dbManager.CloseConnection();
                            File.Copy(backupFile, System.IO.Path.Combine(TerraAdmin.Properties.Settings.Default.DataPath, "Database", "TerraAdminDB.sqlite"), true);
                            // Deleting the used backup means each roll can be undone once; a
                            // further reset needs the backup of the year before.
                            File.Delete(backupFile);
                            currentYear--;
                            tbyear.Text = currentYear.ToString();
                            MessageBox.Show(Application.Current.Resources["ResetSuccessfulMessage"].ToString());
                        }
                        else
                        {
                            MessageBox.Show(Application.Current.Resources["NoBackupFoundMessage"].ToString());
                        }
                    }
                    else
                    {
                       MessageBox.Show(Application.Current.Resources["YearCannotBeSetFurtherBackMessage"].ToString());
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format(Application.Current.Resources["ErrorDuringResetMessage"].ToString(), ex.Message));
                }
                finally
                {
                    // Runs on every outcome, including the branches that never closed the
                    // connection.
                    dbManager.OpenConnection();
                }

                // Saves whatever year tbyear now shows, so a refused or failed reset stores the
                // unchanged year.
                SaveSettings();
                UpdateButtonStates();
            }
        }

        /// <summary>
        /// Reads every value from the controls; a day or month combo box with no selected item
        /// stores 0, as a stored 0 leaves it unselected.
        /// </summary>
        private void SaveSettings()
        {
            Settings.Default.DataPath = textBoxdata.Text;
            Settings.Default.Year = int.Parse(tbyear.Text);
            Settings.Default.InsertEmptyPage = InsertEmptyPageCheckBox.IsChecked ?? false;
            Settings.Default.TransferDay = Convert.ToInt32(TransferDayComboBox.SelectedItem);
            Settings.Default.TransferMonth = Convert.ToInt32(TransferMonthComboBox.SelectedItem);
            Settings.Default.Save();
        }

        private void buttonok_Click(object sender, RoutedEventArgs e)
        {
         // Speichern der Einstellungen
         SaveSettings();
         // Meldung anzeigen, dass die Einstellungen erfolgreich gespeichert wurden
         var message = Application.Current.Resources["SettingsSavedMessage"].ToString();
         var title = Application.Current.Resources["SuccessTitle"].ToString();
         MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Information);
         // Schließen des Einstellungsfensters
         Close();
        }

        private void buttoncancel_Click(object sender, RoutedEventArgs e)
        {
            // Schließen des Einstellungsfensters ohne Speichern
            Close();
        }
        private void LanguageComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                var selectedItem = comboBox.SelectedItem as ComboBoxItem;
                // The item's Tag carries the culture code such as de-DE; with no selection this
                // yields null and nothing changes.
                var culture = selectedItem?.Tag.ToString();
                if (!string.IsNullOrEmpty(culture))
                {
                    ChangeLanguage(culture);
                }
            }
        }
        /// <summary>
        /// Replaces all merged dictionaries with one string table, so later resource lookups in
        /// every window resolve against it. Any code other than en-US loads the German table, yet
        /// the given code is what gets stored as the language setting.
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

            Settings.Default.Language = culture;
            Settings.Default.Save();
        }
    }
}
