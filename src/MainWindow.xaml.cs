/*
 * Drives the parcel and person views over a SQLite database, with DatabaseManager doing the
 * queries. The string field typDB ("feld" or "personen") decides which table
 * DisplayDataGridContent loads, which columns it builds, which status-bar texts UpdateStatusBar
 * shows and which edit window Add and Edit open. Handlers that switch views set typDB first and
 * then redraw the grid and the status bar. The tenant and lessor filter combo boxes are shared
 * state, read by the grid, the status-bar totals and both print paths. dbPath and dbManager are
 * replaced together when a backup is opened, and originalDbPath keeps the start path so the user
 * can return to it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Text;
using System.IO;
using TerraAdmin.Resources;
using System.Windows.Controls;
using TerraAdmin.Models;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Win32;

namespace TerraAdmin
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Path of the active database file, built from the configured data folder. The edit
        /// windows and the direct delete connection receive this path, so it must always point at
        /// the same file as dbManager.
        /// </summary>
        private string dbPath = Path.Combine(Properties.Settings.Default.DataPath, "Database", "TerraAdminDB.sqlite");
        /// <summary>
        /// Optional text from the custom message editor, handed to the lease settlement print. It
        /// stays null until that editor has been confirmed once.
        /// </summary>
        private string customMessage;
        /// <summary>
        /// Assigned only in the constructor, so it still holds the main file after any number of
        /// backup switches.
        /// </summary>
        private string originalDbPath; // Zum Speichern der ursprünglichen Datenbankdatei
        /// <summary>
        /// Query layer bound to dbPath. LoadDatabase replaces it whenever dbPath changes.
        /// </summary>
        private DatabaseManager dbManager;
        /// <summary>
        /// View mode compared as a literal in many places. Only "feld" and "personen" have
        /// branches; any other value would leave the grid and the status bar unchanged.
        /// </summary>
        private string typDB = "feld";
        public MainWindow()
        {
            // Must run first, because every following step reads named controls.
            InitializeComponent();
            
            originalDbPath = dbPath; // Ursprüngliche Datenbankdatei speichern
            dbManager = new DatabaseManager(dbPath);

            // Beginne mit der Feldstuecketabelle
            filterButtonsGroupBox.Visibility = Visibility.Hidden;
            // The filter lists must be filled before the grid is drawn: the grid reads their
            // selected items, and index 0 (the placeholder) means no filter.
            LoadFilterData();
            DisplayDataGridContent();

            // In parcel mode this enables the print menu item and collapses the print panel.
            UpdatePrintMenuItemVisibility(false);
            TogglePrintSettings(false);

            // Loads the saved print values after the panel is hidden, so they are ready when the
            // user opens it.
            InitializePrintSettings();
            UpdateStatusBar();
        }
        /// <summary>
        /// Recomputes the status bar for the current mode from fresh queries, so it ignores any
        /// search text. Parcel mode shows count and area and hides the person count; person mode
        /// does the reverse. Search results use the overload that takes a DataTable instead.
        /// </summary>
        private void UpdateStatusBar()
        {
            if (typDB == "feld")
            {
                // Korrekte Berechnung der Feldanzahl und Gesamtfläche
                int fieldCount = GetFieldCount();
                double totalArea = GetTotalArea();

                FieldCountTextBlock.Visibility = Visibility.Visible;
                TotalAreaTextBlock.Visibility = Visibility.Visible;
                PersonCountTextBlock.Visibility = Visibility.Hidden;

                // The resource strings serve as format patterns, with the count or the area as
                // their first argument.
                FieldCountTextBlock.Text = string.Format((string)FindResource("FieldCountText"), fieldCount);
                TotalAreaTextBlock.Text = string.Format((string)FindResource("TotalAreaText"), totalArea);
            }
            else if (typDB == "personen")
            {
                // Reads the grid, so it must be called after the person view has been bound.
                int personCount = GetPersonCount();

                FieldCountTextBlock.Visibility = Visibility.Hidden;
                TotalAreaTextBlock.Visibility = Visibility.Hidden;
                PersonCountTextBlock.Visibility = Visibility.Visible;

                PersonCountTextBlock.Text = string.Format((string)FindResource("PersonCountText"), personCount);
            }
        }

        /// <summary>
        /// Reloads all parcels and applies the active filters by comparing the abbreviation columns
        /// with the selected items' Kuerzel. Id 0 marks the placeholder inserted by LoadFilterData,
        /// so it never filters. Example: tenant "AB" and lessor "XY" both selected keeps only rows
        /// that match both, the same AND rule the grid uses, so this count matches the rows shown.
        /// </summary>
        private int GetFieldCount()
        {
            var dataTable = dbManager.GetFeldstueckeMitKuerzel();
            var selectedPaechter = cbPaechterFilter.SelectedItem as ComboBoxItemData;
            var selectedVerpaechter = cbVerpaechterFilter.SelectedItem as ComboBoxItemData;

            bool paechterFilterApplied = selectedPaechter != null && selectedPaechter.Id != 0;
            bool verpaechterFilterApplied = selectedVerpaechter != null && selectedVerpaechter.Id != 0;

            if (paechterFilterApplied || verpaechterFilterApplied)
            {
                var filteredRows = dataTable.AsEnumerable();

                if (paechterFilterApplied)
                {
                    filteredRows = filteredRows.Where(row => row.Field<string>("PächterKürzel") == selectedPaechter.Kuerzel);
                }

                if (verpaechterFilterApplied)
                {
                    filteredRows = filteredRows.Where(row => row.Field<string>("VerpächterKürzel") == selectedVerpaechter.Kuerzel);
                }

                // CopyToDataTable throws on an empty sequence, so no match falls back to Clone,
                // which copies only the schema; the method then returns 0.
                if (filteredRows.Any())
                {
                    dataTable = filteredRows.CopyToDataTable();
                }
                else
                {
                    dataTable = dataTable.Clone();
                }
            }

            return dataTable.Rows.Count;
        }

        /// <summary>
        /// Uses the same filtering as GetFieldCount and then sums Flaeche. Field&lt;double&gt;
        /// expects that column to hold doubles. Example: rows with 1.5 and 2.25 give 3.75; no
        /// matching rows gives 0.
        /// </summary>
        private double GetTotalArea()
        {
            var dataTable = dbManager.GetFeldstueckeMitKuerzel();
            var selectedPaechter = cbPaechterFilter.SelectedItem as ComboBoxItemData;
            var selectedVerpaechter = cbVerpaechterFilter.SelectedItem as ComboBoxItemData;

            bool paechterFilterApplied = selectedPaechter != null && selectedPaechter.Id != 0;
            bool verpaechterFilterApplied = selectedVerpaechter != null && selectedVerpaechter.Id != 0;

            if (paechterFilterApplied || verpaechterFilterApplied)
            {
                var filteredRows = dataTable.AsEnumerable();

                if (paechterFilterApplied)
                {
                    filteredRows = filteredRows.Where(row => row.Field<string>("PächterKürzel") == selectedPaechter.Kuerzel);
                }

                if (verpaechterFilterApplied)
                {
                    filteredRows = filteredRows.Where(row => row.Field<string>("VerpächterKürzel") == selectedVerpaechter.Kuerzel);
                }

                if (filteredRows.Any())
                {
                    dataTable = filteredRows.CopyToDataTable();
                }
                else
                {
                    dataTable = dataTable.Clone();
                }
            }

            return dataTable.AsEnumerable().Sum(row => row.Field<double>("Flaeche"));
        }

        /// <summary>
        /// Counts the grid items, so it follows whichever of the tenant, lessor or all views was
        /// bound last. It returns 0 when ItemsSource is null.
        /// </summary>
        private int GetPersonCount()
        {
            return mainDataGrid.Items.Count;
        }

        /// <summary>
        /// Fills the day list with the strings "1" to "31" and the month list with "1" to "12",
        /// then selects the saved values. Both lists are cleared first so the method can run again
        /// after the settings dialog without adding duplicate entries.
        /// </summary>
        private void InitializePrintSettings()
        {
            LocationDateDatePicker.SelectedDate = DateTime.Now;

            TransferDayComboBox.Items.Clear();
            for (int i = 1; i <= 31; i++)
            {
                TransferDayComboBox.Items.Add(i.ToString());
            }

            TransferMonthComboBox.Items.Clear();
            for (int i = 1; i <= 12; i++)
            {
                TransferMonthComboBox.Items.Add(i.ToString());
            }

            // Items are strings, so the selection works by string match: a stored 5 selects "5". A
            // value of 0 or less leaves the box empty, and so does a day above 31, because it
            // matches no item.
            if (Properties.Settings.Default.TransferDay > 0)
            {
                TransferDayComboBox.SelectedItem = Properties.Settings.Default.TransferDay.ToString();
            }

            if (Properties.Settings.Default.TransferMonth > 0)
            {
                TransferMonthComboBox.SelectedItem = Properties.Settings.Default.TransferMonth.ToString();
            }

            // The year stays locked until "Jahr ändern" is checked; unchecking restores the stored
            // year.
            YearTextBox.Text = Properties.Settings.Default.Year.ToString();
            YearTextBox.IsEnabled = false;
            
            InsertEmptyPageCheckBox.IsChecked = Properties.Settings.Default.InsertEmptyPage;
        }
        
        /// <summary>
        /// Puts a placeholder with Id 0 and the localized "NoSelection" text at the top of each
        /// list and selects it. Every call therefore resets both filters, including the reload
        /// after switching databases.
        /// </summary>
        private void LoadFilterData()
        {
            var paechterItems = dbManager.GetPächterKürzelListe();
            paechterItems.Insert(0, new ComboBoxItemData { Id = 0, Kuerzel = Application.Current.Resources["NoSelection"].ToString() });
            cbPaechterFilter.ItemsSource = paechterItems;
            cbPaechterFilter.SelectedIndex = 0;

            var verpaechterItems = dbManager.GetVerpächterKürzelListe();
            verpaechterItems.Insert(0, new ComboBoxItemData { Id = 0, Kuerzel = Application.Current.Resources["NoSelection"].ToString() });
            cbVerpaechterFilter.ItemsSource = verpaechterItems;
            cbVerpaechterFilter.SelectedIndex = 0;
        }

        /// <summary>
        /// Both GroupBoxes sit in grid row 2 and overlap, so each mode shows exactly one of them
        /// and hides the other.
        /// </summary>
        private void FeldStueckButton_Click(object sender, RoutedEventArgs e)
        {
            // Feldstueckeanzeigen mit allen Filtern einblenden
            searchfield.Visibility = Visibility.Visible;
            filterButtonsGroupBox.Visibility = Visibility.Hidden;
            typDB = "feld";

            DisplayDataGridContent();

            UpdatePrintMenuItemVisibility(false);

            UpdateStatusBar();
        }

        /// <summary>
        /// Person mode hides the tenant and lessor filters; the three buttons below choose which
        /// people appear.
        /// </summary>
        private void PersonenButton_Click(object sender, RoutedEventArgs e)
        {
            // Personenanzeigen mit der Auswahl Verpächter/Pächter/Alle einblenden
            searchfield.Visibility = Visibility.Hidden;
            filterButtonsGroupBox.Visibility = Visibility.Visible;
            typDB = "personen";
            DisplayDataGridContent();
            UpdatePrintMenuItemVisibility(false);
            UpdateStatusBar();
        }

        /// <summary>
        /// Filters the person table in memory by the boolean IstPaechter column. The Any check
        /// avoids the exception CopyToDataTable throws on an empty sequence, and Clone keeps the
        /// column schema so the existing grid columns still bind.
        /// </summary>
        private void ShowPaechterButton_Click(object sender, RoutedEventArgs e)
        {
            var personen = dbManager.GetPersonen();
            var filteredRows = personen.AsEnumerable()
                .Where(row => row.Field<bool>("IstPaechter"));
            var filteredTable = filteredRows.Any() ? filteredRows.CopyToDataTable() : personen.Clone();
            mainDataGrid.ItemsSource = filteredTable.DefaultView;
            // Must come after the new ItemsSource is set, because the person count is read from
            // the grid items.
            UpdateStatusBar();
        }

        /// <summary>
        /// Same as the tenant view, but keyed on IstVerpaechter.
        /// </summary>
        private void ShowVerpaechterButton_Click(object sender, RoutedEventArgs e)
        {
            var personen = dbManager.GetPersonen();
            var filteredRows = personen.AsEnumerable()
                .Where(row => row.Field<bool>("IstVerpaechter"));
            var filteredTable = filteredRows.Any() ? filteredRows.CopyToDataTable() : personen.Clone();
            mainDataGrid.ItemsSource = filteredTable.DefaultView;
            UpdateStatusBar();
        }

        private void ShowAllButton_Click(object sender, RoutedEventArgs e)
        {
            var allPersonen = dbManager.GetPersonen();
            mainDataGrid.ItemsSource = allPersonen.DefaultView;
            UpdateStatusBar();
        }

        /// <summary>
        /// Rebuilds the columns on every call because the two modes bind different column sets. In
        /// parcel mode it loads all parcels and applies the selected filters; with both filters set
        /// the conditions are ANDed. An empty result sets ItemsSource to null, shows a notice and
        /// returns before any column is added, so the grid is left with neither rows nor columns.
        /// </summary>
        private void DisplayDataGridContent()
        {
            mainDataGrid.Columns.Clear();

            if (typDB == "feld")
            {
                var fieldData = dbManager.GetFeldstueckeMitKuerzel();
                var selectedPaechter = cbPaechterFilter.SelectedItem as ComboBoxItemData;
                var selectedVerpaechter = cbVerpaechterFilter.SelectedItem as ComboBoxItemData;

                bool paechterFilterApplied = selectedPaechter != null && selectedPaechter.Id != 0;
                bool verpaechterFilterApplied = selectedVerpaechter != null && selectedVerpaechter.Id != 0;

                try
                {
                    if (paechterFilterApplied && verpaechterFilterApplied)
                    {
                        fieldData = fieldData.AsEnumerable()
                            .Where(row => row.Field<string>("PächterKürzel") == selectedPaechter.Kuerzel &&
                                          row.Field<string>("VerpächterKürzel") == selectedVerpaechter.Kuerzel)
                            .CopyToDataTable();
                    }
                    else if (paechterFilterApplied)
                    {
                        fieldData = fieldData.AsEnumerable()
                            .Where(row => row.Field<string>("PächterKürzel") == selectedPaechter.Kuerzel)
                            .CopyToDataTable();
                    }
                    else if (verpaechterFilterApplied)
                    {
                        fieldData = fieldData.AsEnumerable()
                            .Where(row => row.Field<string>("VerpächterKürzel") == selectedVerpaechter.Kuerzel)
                            .CopyToDataTable();
                    }
                }
                catch (InvalidOperationException)
                {
                    fieldData = fieldData.Clone(); // Leere Tabelle
                }

                if (fieldData.Rows.Count == 0)
                {
                    mainDataGrid.ItemsSource = null; // Setze DataGrid auf leer
                    MessageBox.Show(Application.Current.Resources["NoResultsMessage"].ToString(),
                                    Application.Current.Resources["NoResultsTitle"].ToString(),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                    return;
                }

                // Each column takes its header from the resource named by the first argument and
                // binds the second. ID columns reuse the header key of their visible partner and
                // stay collapsed, so the IDs exist in the view without being shown.
                mainDataGrid.ItemsSource = fieldData.DefaultView;
                AddDataGridColumn("FeldstueckID", "FeldstueckID", Visibility.Collapsed);
                AddDataGridColumn("IstPaechter", "PächterID", Visibility.Collapsed);
                AddDataGridColumn("IstPaechter", "PächterKürzel", Visibility.Visible);
                AddDataGridColumn("IstVerpaechter", "VerpächterID", Visibility.Collapsed);
                AddDataGridColumn("IstVerpaechter", "VerpächterKürzel", Visibility.Visible);
                AddDataGridColumn("GemeindeName", "KastralgemeindeID", Visibility.Collapsed);
                AddDataGridColumn("GemeindeName", "GemeindeName", Visibility.Visible);
                AddDataGridColumn("Bezeichnung", "Bezeichnung", Visibility.Visible);
                AddDataGridColumn("Grundstuecksnummer", "Grundstuecksnummer", Visibility.Visible);
                AddDataGridColumn("Flaeche", "Flaeche", Visibility.Visible);
                AddDataGridColumn("Beginn", "Beginn", Visibility.Collapsed);
                AddDataGridColumn("Ende", "Ende", Visibility.Collapsed);
                AddDataGridColumn("Pachtwert", "Pachtwert", Visibility.Visible);
                AddDataGridColumn("Tauschpartner", "Tauschpartner", Visibility.Visible);
            }
            else if (typDB == "personen")
            {
                // The person view is never filtered here; the tenant, lessor and all buttons
                // narrow it afterwards.
                var personenData = dbManager.GetPersonen();

                if (personenData.Rows.Count == 0)
                {
                    mainDataGrid.ItemsSource = null; // Setze DataGrid auf leer
                    MessageBox.Show(Application.Current.Resources["NoResultsMessage"].ToString(),
                                    Application.Current.Resources["NoResultsTitle"].ToString(),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                    return;
                }

                mainDataGrid.ItemsSource = personenData.DefaultView;
                AddDataGridColumn("PersonenID", "PersonenID", Visibility.Collapsed);
                AddDataGridColumn("Anrede", "AnredeCode", Visibility.Collapsed);
                AddDataGridColumn("Vorname", "Vorname", Visibility.Visible);
                AddDataGridColumn("Nachname", "Nachname", Visibility.Visible);
                AddDataGridColumn("Kuerzel", "Kuerzel", Visibility.Visible);
                AddDataGridColumn("Strasse", "Strasse", Visibility.Visible);
                AddDataGridColumn("Postleitzahl", "Postleitzahl", Visibility.Visible);
                AddDataGridColumn("Ort", "Ort", Visibility.Visible);
                AddDataGridColumn("Tel", "Tel", Visibility.Collapsed);
                AddDataGridColumn("EMail", "EMail", Visibility.Collapsed);
                AddDataGridColumn("IBAN", "IBAN", Visibility.Collapsed);
                AddDataGridColumn("BIC", "BIC", Visibility.Collapsed);
                AddDataGridColumn("Zahlart", "ZahlartCode", Visibility.Collapsed);
                AddDataGridColumn("IstVerpaechter", "IstVerpaechter", Visibility.Collapsed);
                AddDataGridColumn("IstPaechter", "IstPaechter", Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Looks up the header text as a resource, falling back to the key itself when the lookup
        /// yields null. Columns are appended, so their order on screen is the order of the calls.
        /// </summary>
        private void AddDataGridColumn(string resourceKey, string bindingPath, Visibility visibility = Visibility.Visible)
        {
            string headerText = this.FindResource(resourceKey)?.ToString() ?? resourceKey;

            var column = new DataGridTextColumn
            {
                Header = headerText,
                Binding = new System.Windows.Data.Binding(bindingPath),
                Visibility = visibility
            };

            mainDataGrid.Columns.Add(column);
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // The editors receive null instead of an existing entity, and the grid is redrawn
            // after the dialog closes, whatever its result.
            if (typDB == "personen")
            {
                var personEditWindow = new PersonEditWindow(dbPath, null);
                personEditWindow.ShowDialog();
                LoadFilterData(); // neue Person in die Filterlisten
            }
            else if (typDB == "feld")
            {
                var fieldEditWindow = new FieldEditWindow(dbPath, null);
                fieldEditWindow.ShowDialog();
            }

            DisplayDataGridContent(); // Datagrid aktualisieren
        }

        /// <summary>
        /// Copies the selected row into a model object and opens the matching editor. The selection
        /// is a DataRowView because the grid is bound to a DataView; any other item makes the
        /// as-cast yield null, and then nothing happens.
        /// </summary>
        private void EditSelectedEntry()
        {
            if (mainDataGrid.SelectedItem == null)
            {
                MessageBox.Show(Application.Current.Resources["PleaseSelectEntryMessage"].ToString());
                return;
            }

            DataRowView row = mainDataGrid.SelectedItem as DataRowView;
            if (row != null)
            {
                if (typDB == "personen")
                {
                    // Codes and flags are converted from the raw column values, so AnredeCode,
                    // ZahlartCode and the two flags must be present in the person table.
                    var person = new Person
                    {
                        PersonenID = Convert.ToInt32(row["PersonenID"]),
                        AnredeCode = Convert.ToInt32(row["AnredeCode"]),
                        Vorname = row["Vorname"].ToString(),
                        Nachname = row["Nachname"].ToString(),
                        Strasse = row["Strasse"].ToString(),
                        Postleitzahl = row["Postleitzahl"].ToString(),
                        Ort = row["Ort"].ToString(),
                        Tel = row["Tel"].ToString(),
                        EMail = row["EMail"].ToString(),
                        IBAN = row["IBAN"].ToString(),
                        BIC = row["BIC"].ToString(),
                        Kuerzel = row["Kuerzel"].ToString(),
                        ZahlartCode = Convert.ToInt32(row["ZahlartCode"]),
                        IstPaechter = Convert.ToBoolean(row["IstPaechter"]),
                        IstVerpaechter = Convert.ToBoolean(row["IstVerpaechter"])
                    };

                    // The person is passed both to the constructor and to LoadPersonData. The grid
                    // is refreshed only when the dialog returns true.
                    var personEditWindow = new PersonEditWindow(dbPath, person);
                    personEditWindow.LoadPersonData(person);
                    if (personEditWindow.ShowDialog() == true)
                    {
                        LoadFilterData(); // Rollen können sich geändert haben
                        DisplayDataGridContent(); // Datagrid aktualisieren
                    }
                }
                else if (typDB == "feld")
                {
                    // Reads the collapsed ID columns of the parcel view (PächterID, VerpächterID,
                    // KastralgemeindeID), so the table from GetFeldstueckeMitKuerzel has to
                    // contain them.
                    var feldstueck = new Feldstueck
                    {
                        FeldstueckID = Convert.ToInt32(row["FeldstueckID"]),
                        PächterID = Convert.ToInt32(row["PächterID"]),
                        VerpächterID = Convert.ToInt32(row["VerpächterID"]),
                        Bezeichnung = row["Bezeichnung"].ToString(),
                        Grundstuecksnummer = row["Grundstuecksnummer"].ToString(),
                        KastralgemeindeID = Convert.ToInt32(row["KastralgemeindeID"]),
                        Flaeche = Convert.ToDouble(row["Flaeche"]),
                        Beginn = Convert.ToDateTime(row["Beginn"]),
                        Ende = row["Ende"] == DBNull.Value ? null : Convert.ToDateTime(row["Ende"]),
                        Pachtwert = Convert.ToDouble(row["Pachtwert"]),
                        Tauschpartner = row["Tauschpartner"].ToString()
                    };

                    var fieldEditWindow = new FieldEditWindow(dbPath, feldstueck);
                    if (fieldEditWindow.ShowDialog() == true)
                    {
                        DisplayDataGridContent(); // Datagrid aktualisieren
                    }
                }
            }
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            EditSelectedEntry();
        }

        private void MainDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditSelectedEntry();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no row is selected. The ID column is chosen by mode, and the grid
            // is redrawn only after a confirmed delete.
            var selectedRow = mainDataGrid.SelectedItem as DataRowView;
            if (selectedRow != null)
            {
                int id = typDB == "personen" ? Convert.ToInt32(selectedRow["PersonenID"]) : Convert.ToInt32(selectedRow["FeldstueckID"]);
                if (MessageBox.Show(Application.Current.Resources["ConfirmDeleteMessage"].ToString(),
                                    Application.Current.Resources["ConfirmationTitle"].ToString(),
                                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    if (typDB == "personen")
                    {
                        // Deleting a person goes through its own transaction, which also removes
                        // that person's parcels and folder; a parcel delete goes through
                        // dbManager.
                        DeletePersonAndRelatedFields(id, Convert.ToString(selectedRow["Kuerzel"]));
                        LoadFilterData(); // gelöschte Person aus den Filterlisten
                    }
                    else
                    {
                        dbManager.DeleteFeldstueck(id);
                    }
                    DisplayDataGridContent();
                }
            }
        }

        /// <summary>
        /// Opens a separate connection on dbPath, then runs both DELETE statements in one command
        /// inside a transaction. The parcels are removed first, so none is left pointing at the
        /// deleted person. The person's folder under DataPath/Personen is deleted after the
        /// commit, and any exception shows an error message that includes the exception text.
        /// </summary>
        public void DeletePersonAndRelatedFields(int personId, string kuerzel)
        {
            using (var conn = new System.Data.SQLite.SQLiteConnection("Data Source=" + dbPath + ";Version=3;"))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction())
                {
                    bool committed = false;
                    try
                    {
                        // One parameter serves both statements; a parcel is removed if the person
                        // is either its tenant or its lessor.
                        string query = "DELETE FROM Feldstuecke WHERE PächterID = @PersonenID OR VerpächterID = @PersonenID; " +
                                       "DELETE FROM Personen WHERE PersonenID = @PersonenID";

                        using (var command = new System.Data.SQLite.SQLiteCommand(query, conn))
                        {
                            command.Parameters.AddWithValue("@PersonenID", personId);
                            command.ExecuteNonQuery();
                        }

                        trans.Commit();
                        committed = true;

                        // Löschen des Verzeichnisses der Person
                        string personDirectoryPath = Path.Combine(Properties.Settings.Default.DataPath, "Personen", kuerzel);
                        // The blank check matters: with an empty Kuerzel, Path.Combine returns the
                        // Personen folder itself, and the recursive delete would wipe every
                        // person's folder.
                        if (!string.IsNullOrWhiteSpace(kuerzel) && System.IO.Directory.Exists(personDirectoryPath))
                        {
                            System.IO.Directory.Delete(personDirectoryPath, true); // Rekursives Löschen des Verzeichnisses
                        }

                        System.Windows.MessageBox.Show(Application.Current.Resources["DeleteSuccessMessage"].ToString(),
                                                       Application.Current.Resources["DeleteSuccessTitle"].ToString(),
                                                       MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    catch (Exception ex)
                    {
                        // Nach dem Commit (z. B. Ordner gesperrt) gibt es nichts mehr zurückzurollen.
                        if (!committed) trans.Rollback();
                        System.Windows.MessageBox.Show(Application.Current.Resources["DeleteErrorMessage"].ToString() + ex.Message,
                                                       Application.Current.Resources["DeleteErrorTitle"].ToString(),
                                                       MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the cadastral community dialog on the active database; the grid is not refreshed
        /// afterwards.
        /// </summary>
        private void KatastralgemeindenMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var katastralgemeindenWindow = new Katastralgemeinden(dbPath);
            katastralgemeindenWindow.ShowDialog();
        }

        private void ApplyFilterButton_Click(object sender, RoutedEventArgs e)
        {
            // Filter values are read from the combo boxes at this point; changing a combo box
            // alone does not redraw anything.
            DisplayDataGridContent();
            UpdateStatusBar();
        }

        private void ResetFilterButton_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 is the Id 0 placeholder, so both filters are switched off.
            cbPaechterFilter.SelectedIndex = 0;
            cbVerpaechterFilter.SelectedIndex = 0;
            DisplayDataGridContent();
            UpdateStatusBar();
        }

        /// <summary>
        /// The settings dialog may change the stored print values, so the grid is redrawn and the
        /// print controls are filled again after it closes.
        /// </summary>
        private void MenuItemSetting_Click(object sender, RoutedEventArgs e)
        {
            SettingsWindow settingsWindow = new SettingsWindow();
            settingsWindow.ShowDialog();

            DisplayDataGridContent();

            InitializePrintSettings();
        }

        private void MenuItemLease_Click(object sender, RoutedEventArgs e)
        {
            TextEditorWindow textEditorWindow = new TextEditorWindow(null);
            textEditorWindow.ShowDialog();
        }

        /// <summary>
        /// Passes the opposite of the current visibility, so each click opens or closes the panel;
        /// person mode only shows a hint.
        /// </summary>
        private void MenuItemPrint_Click(object sender, RoutedEventArgs e)
        {
            if (typDB == "feld")
            {
                TogglePrintSettings(printSettingsPanel.Visibility != Visibility.Visible);
            }
            else
            {
                System.Windows.MessageBox.Show(Application.Current.Resources["PrintSettingsHintMessage"].ToString(),
                                               Application.Current.Resources["PrintSettingsHintTitle"].ToString(),
                                               MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Both branches close the print panel; only the enabled state of the menu item depends on
        /// the mode.
        /// </summary>
        private void UpdatePrintMenuItemVisibility(bool visible = false)
        {
            if (typDB == "feld")
            {
                PrintSettings.IsEnabled = true;
                TogglePrintSettings(false);
            }
            else
            {
                PrintSettings.IsEnabled = false;
                TogglePrintSettings(false);
            }
        }

        /// <summary>
        /// Height is set together with visibility because Hidden still reserves layout space. With
        /// height 0 the Auto row 5 shrinks instead of keeping 200 units empty.
        /// </summary>
        private void TogglePrintSettings(bool isVisible)
        {
            if (isVisible)
            {
                printSettingsPanel.Visibility = Visibility.Visible;
                printSettingsPanel.Height = 200;
            }
            else
            {
                printSettingsPanel.Visibility = Visibility.Hidden;
                printSettingsPanel.Height = 0;
            }
        }

        private void AboutMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var aboutWindow = new AboutWindow();
            aboutWindow.ShowDialog();
        }

        private void YearCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            YearTextBox.IsEnabled = true;
        }

        private void YearCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking discards any typed year and restores the stored one.
            YearTextBox.IsEnabled = false;
            YearTextBox.Text = Properties.Settings.Default.Year.ToString();
        }

        /// <summary>
        /// Dispatches on the Tag of the selected document item. The settlement receives the year
        /// text, the day and month as displayed text (empty when nothing is selected) and the
        /// current filter items. The empty-page option comes from the checkbox, not from the saved
        /// setting.
        /// </summary>
        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            ComboBoxItem selectedItem = (ComboBoxItem)DocumentTypeComboBox.SelectedItem;
            bool insertEmptyPage = InsertEmptyPageCheckBox.IsChecked == true;

            if (selectedItem != null)
            {
                switch (selectedItem.Tag.ToString())
                {
                    case "Pachtabrechnung":
                        CreatePrintPachtverrechnung().CreateAndPrintPachtverrechnung(insertEmptyPage);
                        break;
                    case "Verpächterlisten":
                        CreateAndPrintVerpaechterlisten();
                        break;
                    default:
                        MessageBox.Show(Application.Current.Resources["SelectPrintOptionMessage"].ToString(),
                                        Application.Current.Resources["HintTitle"].ToString(),
                                        MessageBoxButton.OK, MessageBoxImage.Information);
                        break;
                }
            }
            else
            {
                MessageBox.Show(Application.Current.Resources["SelectPrintOptionMessage"].ToString(),
                                Application.Current.Resources["HintTitle"].ToString(),
                                MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Shows the chosen document on screen instead of printing it, built by the same methods as
        /// the print and with the same messages.
        /// </summary>
        private void PreviewButton_Click(object sender, RoutedEventArgs e)
        {
            string documentType = (DocumentTypeComboBox.SelectedItem as ComboBoxItem)?.Tag.ToString();
            if (documentType == "Pachtabrechnung")
            {
                ShowPreview(new DocumentViewer { Document = CreatePrintPachtverrechnung().CreatePachtverrechnung(InsertEmptyPageCheckBox.IsChecked == true) });
            }
            else if (documentType == "Verpächterlisten")
            {
                var document = CreateVerpaechterlisten();
                if (document != null)
                {
                    ShowPreview(new FlowDocumentReader { Document = document });
                }
            }
            else
            {
                MessageBox.Show(Application.Current.Resources["SelectPrintOptionMessage"].ToString(),
                                Application.Current.Resources["HintTitle"].ToString(),
                                MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void ShowPreview(Control viewer)
        {
            var previewWindow = new Window { Title = "Vorschau", Content = viewer, Owner = this, Width = 900, Height = 1000 };
            previewWindow.ShowDialog();
        }

        /// <summary>
        /// The statement print for the values of the print panel and the current filters.
        /// </summary>
        private PrintPachtverrechnung CreatePrintPachtverrechnung()
        {
            return new PrintPachtverrechnung(dbManager, customMessage, YearTextBox.Text,
                                             TransferDayComboBox.Text, TransferMonthComboBox.Text,
                                             cbPaechterFilter.SelectedItem as ComboBoxItemData,
                                             cbVerpaechterFilter.SelectedItem as ComboBoxItemData);
        }

        /// <summary>
        /// The message is replaced only when the dialog is confirmed; cancelling keeps the previous
        /// text.
        /// </summary>
        private void btnAddCustomMessage_Click(object sender, RoutedEventArgs e)
        {
            CustomTextEditorWindow customTextEditorWindow = new CustomTextEditorWindow("CustomMessage", null);
            if (customTextEditorWindow.ShowDialog() == true)
            {
                customMessage = customTextEditorWindow.GetEditedText();
            }
        }

        private void MenuItemClose_Click(object sender, RoutedEventArgs e)
        {
            // Shutdown also ends the application when other windows are still open.
            this.Close();
            Application.Current.Shutdown();
        }
        /// <summary>
        /// Tries the extensions in a fixed order and returns the first file that exists: if
        /// logo.png and logo.jpg are both there, the png wins. Returns null when none exists.
        /// </summary>
        private string GetImagePath(string directoryPath, string imageName)
        {
            var extensions = new[] { ".png", ".jpg", ".jpeg", ".bmp" };
            foreach (var ext in extensions)
            {
                string path = Path.Combine(directoryPath, imageName + ext);
                if (System.IO.File.Exists(path))
                {
                    return path;
                }
            }
            return null;
        }

        /// <summary>
        /// Nothing is printed if the dialog is cancelled. The page size comes from the printable
        /// area of the chosen printer, and an infinite column width keeps the FlowDocument from
        /// splitting its content into several columns.
        /// </summary>
        private void PrintDocument(System.Windows.Documents.FlowDocument document, string description)
        {
            var printDialog = new System.Windows.Controls.PrintDialog();

            if (printDialog.ShowDialog() == true)
            {
                document.PageHeight = printDialog.PrintableAreaHeight;
                document.PageWidth = printDialog.PrintableAreaWidth;
                document.ColumnWidth = double.PositiveInfinity; // Verhindere Spalten

                IDocumentPaginatorSource idpSource = document;
                printDialog.PrintDocument(idpSource.DocumentPaginator, description);
            }
        }

        private void CreateAndPrintVerpaechterlisten()
        {
            var document = CreateVerpaechterlisten();
            if (document != null)
            {
                PrintDocument(document, Application.Current.Resources["PrintVerpaechterlisten"].ToString());
            }
        }

        /// <summary>
        /// Requires the tenant filter; without one it shows an error and returns null. The lessor
        /// filter plays no part. The document is built from four blocks in order: tenant header
        /// with logo, tenant address, title with the year text, and the table of that tenant's
        /// lessors.
        /// </summary>
        private System.Windows.Documents.FlowDocument CreateVerpaechterlisten()
        {
            var selectedPaechter = cbPaechterFilter.SelectedItem as ComboBoxItemData;
            if (selectedPaechter != null && selectedPaechter.Id != 0)
            {
                var paechter = dbManager.GetPersonByKuerzel(selectedPaechter.Kuerzel);
                var verpaechterList = dbManager.GetVerpaechterForPaechter(selectedPaechter.Id);

                var document = new System.Windows.Documents.FlowDocument
                {
                    PagePadding = new Thickness(50),
                    ColumnWidth = double.PositiveInfinity
                };

                // Header Section
                string imagePath = GetImagePath(Path.Combine(TerraAdmin.Properties.Settings.Default.DataPath,"Personen",paechter.Kuerzel), "logo");
                document.Blocks.Add(PrintSections.CreateHeaderSection(imagePath, paechter.Vorname + " " + paechter.Nachname, paechter.Strasse,
                                                                      paechter.Ort, paechter.Postleitzahl, paechter.Tel, paechter.EMail));

                // PächterInfo Section
                document.Blocks.Add(PrintSections.CreatePaechterInfoSection(paechter.Vorname + " " + paechter.Nachname,
                                                                            paechter.Strasse + "\n" + paechter.Postleitzahl + " " + paechter.Ort));

                // Title Section
                document.Blocks.Add(PrintSections.CreateVerpaechterListeTitleSection(YearTextBox.Text));

                // Data Section
                document.Blocks.Add(PrintSections.CreateVerpaechterDataSection(verpaechterList, dbManager, selectedPaechter.Id));

                return document;
            }
            else
            {
                MessageBox.Show(Application.Current.Resources["SelectTenantMessage"].ToString(), 
                                Application.Current.Resources["ErrorTitle"].ToString(),
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>
        /// Uses a separate CSV query, so the export ignores the current filters and the search
        /// text. Query errors are shown together with the exception text.
        /// </summary>
        private void ExportFelderMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var saveFileDialog = new SaveFileDialog
            {
                Filter = "CSV files (*.csv)|*.csv",
                FileName = "FelddatenExport.csv"
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    var dataTable = dbManager.GetFeldstueckeMitKuerzelCSV();
                    ExportToCsv(dataTable, saveFileDialog.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Application.Current.Resources["ExportErrorMessage"].ToString() + ex.Message,
                                    Application.Current.Resources["ErrorTitle"].ToString(),
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Writes a header line of unquoted column names and then one line per row, separated by
        /// semicolons. It stops with an error when the table is empty or lacks either abbreviation
        /// column. Encoding.UTF8 makes WriteAllText start the file with a byte order mark.
        /// </summary>
        private void ExportToCsv(DataTable table, string filePath)
        {
            if (table == null || table.Rows.Count == 0)
            {
                MessageBox.Show(Application.Current.Resources["NoDataToExportMessage"].ToString(),
                                Application.Current.Resources["ErrorTitle"].ToString(),
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Überprüfen Sie, ob die Spalten vorhanden sind
            if (!table.Columns.Contains("PächterKürzel") || !table.Columns.Contains("VerpächterKürzel"))
            {
                MessageBox.Show(Application.Current.Resources["ExportColumnErrorMessage"].ToString(),
                                Application.Current.Resources["ErrorTitle"].ToString(),
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            StringBuilder sb = new StringBuilder();
            IEnumerable<string> columnNames = table.Columns.Cast<DataColumn>().Select(column => column.ColumnName);
            sb.AppendLine(string.Join(";", columnNames)); // Verwendet ";" als Trennzeichen

            foreach (DataRow row in table.Rows)
            {
                // Every value is quoted and inner quotes are doubled: Acker "Nord" becomes "Acker
                // ""Nord""". DBNull values become empty quoted strings.
                IEnumerable<string> fields = row.ItemArray.Select(field => "\"" + field.ToString().Replace("\"", "\"\"") + "\"");
                sb.AppendLine(string.Join(";", fields)); // Verwendet ";" als Trennzeichen
            }

            try
            {
                System.IO.File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
                MessageBox.Show(Application.Current.Resources["ExportSuccessMessage"].ToString(),
                                Application.Current.Resources["SuccessTitle"].ToString(),
                                MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Application.Current.Resources["FileWriteError"].ToString(), ex.Message),
                                Application.Current.Resources["ErrorTitle"].ToString(),
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// After the warning is confirmed, the user picks a .sqlite file from the backup folder.
        /// The path is switched, editing is turned off and the query layer is rebuilt.
        /// originalDbPath is left alone, so returning stays possible.
        /// </summary>
        private void BackupAuswaehlen_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(Application.Current.Resources["BackupWarningMessage"].ToString(), Application.Current.Resources["WarningTitle"].ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
            {
                // Auswahlbefehl für die Datenbankdatei öffnen
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    InitialDirectory = Path.Combine(Properties.Settings.Default.DataPath, "Backup"),
                    Filter = "SQLite Database (*.sqlite)|*.sqlite",
                    Title = (string)Application.Current.FindResource("SelectBackupTitle")
                };

                if (openFileDialog.ShowDialog() == true)
                {
                    // Datenbankdatei auswählen und Datenbank aktualisieren
                    dbPath = openFileDialog.FileName;
                    SetBackUpEditMode(false); // Bearbeitungsmodus für Backup-Datenbank deaktivieren
                    LoadDatabase();
                }
            }
        }

        /// <summary>
        /// Restores the main path, turns editing back on, reattaches the double-click handler and
        /// rebuilds the query layer.
        /// </summary>
        private void ZurAktuellenDatenbankZurueckkehren_Click(object sender, RoutedEventArgs e)
        {
            // Wiederherstellung der Datenbank zur ursprünglichen Datei
            dbPath = originalDbPath;
            SetBackUpEditMode(true); // Bearbeitungsmodus für die Hauptdatenbank aktivieren
            LoadDatabase();
        }
        /// <summary>
        /// true allows editing. Besides the three buttons, the double-click handler is detached,
        /// because double-clicking a row would otherwise still open an editor on the backup.
        /// </summary>
        private void SetBackUpEditMode(bool isEnabled)
        {
            AddButton.IsEnabled = isEnabled;
            EditButton.IsEnabled = isEnabled;
            DeleteButton.IsEnabled = isEnabled;

            if (isEnabled)
            {
                // Erst lösen, damit der Handler auch bei wiederholter Rückkehr nur einmal hängt.
                mainDataGrid.MouseDoubleClick -= MainDataGrid_MouseDoubleClick;
                mainDataGrid.MouseDoubleClick += MainDataGrid_MouseDoubleClick;
            }
            else
            {
                mainDataGrid.MouseDoubleClick -= MainDataGrid_MouseDoubleClick;
            }
        }

        /// <summary>
        /// Replaces the query layer for the new dbPath, reloads the filter lists (which resets both
        /// filters) and redraws the grid in the current mode. The status bar is not recalculated
        /// here.
        /// </summary>
        private void LoadDatabase()
        {
            dbManager = new DatabaseManager(dbPath); // Erneutes Laden der Datenbank
            LoadFilterData();
            DisplayDataGridContent();
        }

        private void EditTaxTextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The string key tells the shared text editor which stored text to edit.
            CustomTextEditorWindow customTextEditorWindow = new CustomTextEditorWindow("TaxText", null);
            customTextEditorWindow.ShowDialog();
        }

        private void EditGratitudeTextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CustomTextEditorWindow customTextEditorWindow = new CustomTextEditorWindow("GratitudeText", null);
            customTextEditorWindow.ShowDialog();
        }

        private void LicenseMenuItem_Click(object sender, RoutedEventArgs e)
        {
            LicenseWindow licenseWindow = new LicenseWindow();
            licenseWindow.ShowDialog();
        }

        /// <summary>
        /// Runs on every key release. It reloads the full table for the mode and keeps rows where
        /// any field's text contains the search text, ignoring case through ToLower. The tenant and
        /// lessor filters are ignored. Example: "acker" matches "Ackerland". An empty box matches
        /// every row, because Contains("") is always true. The existing columns are kept, so they
        /// must fit the current mode.
        /// </summary>
        private void SearchTextBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            string searchText = SearchTextBox.Text.ToLower();
            var filteredRows = (typDB == "feld" ? dbManager.GetFeldstueckeMitKuerzel() : dbManager.GetPersonen())
                .AsEnumerable()
                .Where(row => row.ItemArray.Any(field => field.ToString().ToLower().Contains(searchText)))
                .ToList();

            if (filteredRows.Count == 0)
            {
                mainDataGrid.ItemsSource = null;
                // The cast selects the DataTable overload instead of the parameterless one.
                UpdateStatusBar((DataTable)null); // Setze die Statusleiste zurück
                return;
            }

            var filteredTable = filteredRows.CopyToDataTable();
            mainDataGrid.ItemsSource = filteredTable.DefaultView;
            UpdateStatusBar(filteredTable); // Aktualisiere die Statusleiste mit den gefilterten Ergebnissen
        }

        /// <summary>
        /// Overload for search results: it counts the given table instead of querying, and uses
        /// fixed German texts instead of resources. Visibility is not changed, so the blocks shown
        /// for the current mode stay as they are.
        /// </summary>
        private void UpdateStatusBar(DataTable filteredData)
        {
            if (filteredData == null || filteredData.Rows.Count == 0)
            {
                if (typDB == "feld")
                {
                    FieldCountTextBlock.Text = "Anzahl der Felder: 0";
                    TotalAreaTextBlock.Text = "Gesamtfläche: 0.00 ha";
                }
                else if (typDB == "personen")
                {
                    PersonCountTextBlock.Text = "Anzahl der Personen: 0";
                }
            }
            else
            {
                if (typDB == "feld")
                {
                    int fieldCount = filteredData.Rows.Count;
                    // The area is formatted with two decimals in the current culture, e.g. 3.75
                    // becomes "3.75" or "3,75".
                    double totalArea = filteredData.AsEnumerable().Sum(row => row.Field<double>("Flaeche"));

                    FieldCountTextBlock.Text = $"Anzahl der Felder: {fieldCount}";
                    TotalAreaTextBlock.Text = $"Gesamtfläche: {totalArea:F2} ha";
                }
                else if (typDB == "personen")
                {
                    int personCount = filteredData.Rows.Count;
                    PersonCountTextBlock.Text = $"Anzahl der Personen: {personCount}";
                }
            }
        }

    }
}
