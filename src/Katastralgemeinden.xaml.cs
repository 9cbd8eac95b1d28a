/*
 * Lists all cadastral municipalities in a read-only grid and edits them through a small form.
 * Double-clicking a row copies its values, including the read-only ID, into the form; Save then
 * updates that record when the ID text is a number and adds a new one when it is empty. Delete
 * acts on the grid's selected row and is refused while DatabaseManager reports the municipality as
 * still referenced. Import reads a CSV file line by line into new records, and every change
 * reloads the grid from the database.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using System.Data;
using TerraAdmin.Models;

namespace TerraAdmin
{
    /// <summary>
    /// Interaktionslogik für die Klasse, die die Kastralgemeinden verwaltet.
    /// </summary>
    public partial class Katastralgemeinden : Window
    {
        /// <summary>
        /// Opened from the path given to the constructor and used for every read and write in this
        /// window.
        /// </summary>
        private DatabaseManager dbManager;

        /// <summary>
        /// Konstruktor der Katastralgemeinden-Klasse, die die Kastralgemeinden verwaltet.
        /// </summary>
        /// <param name="dbPath">Path to the database</param>
        public Katastralgemeinden(string dbPath)
        {
            InitializeComponent();
            dbManager = new DatabaseManager(dbPath);
            LoadKatastralgemeinden();
        }

        /// <summary>
        /// Lädt die Katastralgemeinden aus der Datenbank und zeigt sie im DataGrid an.
        /// </summary>
        private void LoadKatastralgemeinden()
        {
            // Binding the DefaultView makes the grid items DataRowView objects, which the delete
            // and double-click handlers cast to and read by column name.
            dataGridKastralgemeinden.ItemsSource = dbManager.GetKastralgemeinden().DefaultView;
        }

        /// <summary>
        /// Event-Handler für den "Speichern"-Button. Speichert die Änderungen an der Katastralgemeinde.
        /// </summary>
        /// <param name="sender">Der Sender des Ereignisses.</param>
        /// <param name="e">Die Ereignisargumente.</param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // All four text fields are required; the ID is not, since its content decides between
            // update and add.
            if (string.IsNullOrWhiteSpace(txtPostleitzahl.Text) || string.IsNullOrWhiteSpace(txtKG_Nr.Text) || string.IsNullOrWhiteSpace(txtName.Text) || string.IsNullOrWhiteSpace(txtLand.Text))
            {
                MessageBox.Show("Bitte füllen Sie alle Felder aus.", Application.Current.Resources["InputErrorTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // txtGemeindeID is read-only and filled only by a double-click, so a numeric ID means
            // a loaded row is updated; after ClearFields the text is empty, TryParse fails and a
            // new record is added.
            if (int.TryParse(txtGemeindeID.Text, out int id))
            {
                var kastralgemeinde = new Kastralgemeinde
                {
                    GemeindeID = id,
                    Postleitzahl = txtPostleitzahl.Text,
                    KG_Nr = txtKG_Nr.Text,
                    Name = txtName.Text,
                    Land = txtLand.Text
                };

                dbManager.UpdateKastralgemeinde(kastralgemeinde);
            }
            else
            {
                var kastralgemeinde = new Kastralgemeinde
                {
                    Postleitzahl = txtPostleitzahl.Text,
                    KG_Nr = txtKG_Nr.Text,
                    Name = txtName.Text,
                    Land = txtLand.Text
                };

                dbManager.AddKastralgemeinde(kastralgemeinde);
            }

            // The reload shows the change, and clearing the ID makes the next Save add instead of
            // overwriting the row just edited.
            LoadKatastralgemeinden();
            ClearFields();
        }

        /// <summary>
        /// Event-Handler für den "Löschen"-Button. Löscht die ausgewählte Katastralgemeinde.
        /// </summary>
        /// <param name="sender">Der Sender des Ereignisses.</param>
        /// <param name="e">Die Ereignisargumente.</param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {

            // Uses the grid selection rather than the ID in the form, so a row can be deleted
            // without loading it first.
            if (dataGridKastralgemeinden.SelectedItem is DataRowView selectedRow)
            {
                // Convert.ToInt32 accepts whatever numeric type the column value is boxed as,
                // where a direct cast to int needs the exact type.
                int id = Convert.ToInt32(selectedRow["GemeindeID"]);

                // Checked before the confirmation prompt, so the user is never asked about a
                // deletion that cannot be carried out.
                if (dbManager.IsKatastralgemeindeReferenced(id))
                {
                    MessageBox.Show(Application.Current.Resources["CannotDeleteMunicipalityMessage"].ToString(), Application.Current.Resources["DeleteNotPossibleTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (MessageBox.Show(Application.Current.Resources["ConfirmDeleteEntryMessage"].ToString(), Application.Current.Resources["ConfirmationTitle"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    dbManager.DeleteKastralgemeinde(id);
                    LoadKatastralgemeinden();
                    ClearFields();
                }
            }
            else
            {
                MessageBox.Show(Application.Current.Resources["PleaseSelectEntryMessage"].ToString(), Application.Current.Resources["ErrorTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Event-Handler für den "Importieren"-Button. Importiert Katastralgemeinden aus einer CSV-Datei.
        /// </summary>
        /// <param name="sender">Der Sender des Ereignisses.</param>
        /// <param name="e">Die Ereignisargumente.</param>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "CSV files (*.csv)|*.csv",
                Title = "Kastralgemeinden CSV-Datei auswählen"
            };

            if (openFileDialog.ShowDialog() == true)
            {
                string filePath = openFileDialog.FileName;
                string baseFileName = Path.GetFileNameWithoutExtension(filePath);

                // Only files whose name without extension ends in "01" are imported, compared
                // ordinally: "kg01.csv" passes, "kg02.csv" is refused.
                if (baseFileName.EndsWith("01", StringComparison.Ordinal))
                {
                    try
                    {
                        // Exceptions from reading or parsing, such as a line with fewer than four
                        // fields, end the import and are shown with their message.
                        ImportKastralgemeindenFromCSV(filePath);
                        MessageBox.Show(Application.Current.Resources["ImportSuccessfulMessage"].ToString(), Application.Current.Resources["SuccessTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(Application.Current.Resources["ImportErrorMessage"].ToString() + ex.Message, Application.Current.Resources["ErrorTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    MessageBox.Show(Application.Current.Resources["InvalidCsvErrorMessage"].ToString(), Application.Current.Resources["ErrorTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

        }

        /// <summary>
        /// Importiert Katastralgemeinden aus einer CSV-Datei.
        /// </summary>
        /// <param name="filePath">Der Pfad zur CSV-Datei.</param>
        private void ImportKastralgemeindenFromCSV(string filePath)
        {
            // Every line is treated as data, so the file must hold one record per line in the
            // order Postleitzahl, KG_Nr, Name, Land.
            using (StreamReader reader = new StreamReader(filePath))
            {
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    // Plain split on "," without quoting: "1234,56789,Name,Land" gives four
                    // values, fields after the fourth are ignored, and fewer than four throw
                    // IndexOutOfRangeException.
                    var values = line.Split(',');
                    var kastralgemeinde = new Kastralgemeinde
                    {
                        Postleitzahl = values[0],
                        KG_Nr = values[1],
                        Name = values[2],
                        Land = values[3]
                    };
                    // Each line is added by its own call, so lines before a failing one have
                    // already been passed to AddKastralgemeinde.
                    dbManager.AddKastralgemeinde(kastralgemeinde);
                }
            }
            // Reached only when every line was read; after an exception the grid keeps its old
            // content until the next reload.
            LoadKatastralgemeinden();
        }

        /// <summary>
        /// Event-Handler für das Doppelklick-Ereignis im DataGrid. Lädt die ausgewählte Katastralgemeinde in die Eingabefelder.
        /// </summary>
        /// <param name="sender">Der Sender des Ereignisses.</param>
        /// <param name="e">Die Ereignisargumente.</param>
        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (dataGridKastralgemeinden.SelectedItem is DataRowView selectedRow)
            {
                // The ID is copied along so that the next Save updates this row instead of adding
                // a new one.
                txtGemeindeID.Text = selectedRow["GemeindeID"].ToString();
                txtPostleitzahl.Text = selectedRow["Postleitzahl"].ToString();
                txtKG_Nr.Text = selectedRow["KG_Nr"].ToString();
                txtName.Text = selectedRow["Name"].ToString();
                txtLand.Text = selectedRow["Land"].ToString();
            }
        }

        /// <summary>
        /// Leert alle Eingabefelder.
        /// </summary>
        private void ClearFields()
        {
            // Clearing the ID switches the next Save back to adding a new record.
            txtGemeindeID.Clear();
            txtPostleitzahl.Clear();
            txtKG_Nr.Clear();
            txtName.Clear();
            txtLand.Clear();
        }
    }
}
