/*
 * Collects one parcel's lease data in a form and either adds new records or updates the Feldstueck
 * passed in. The constructor fills the three combo boxes from a DatabaseManager before loading an
 * existing record, because selection works by finding the item with a matching Id. Both save
 * buttons go through TrySaveEntries, which runs ValidateInput and then branches on IsEditMode:
 * when adding, semicolon-separated plot numbers and areas become one record per pair; when
 * editing, the current object is overwritten and updated. Save closes with DialogResult true,
 * while Save & new clears the fields and keeps the window open.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TerraAdmin.Models;

namespace TerraAdmin
{
    /// <summary>
    /// Interaktionslogik für das FieldEditWindow, in dem Feldstücke hinzugefügt oder bearbeitet werden können.
    /// </summary>
    public partial class FieldEditWindow : Window
    {
        /// <summary>
        /// Created per window from the path given to the constructor; every list load and every
        /// save in this form goes through it.
        /// </summary>
        private DatabaseManager dbManager;
        /// <summary>
        /// True only when the constructor received a Feldstueck; it chooses between
        /// UpdateFeldstueck and ProcessAndSaveEntries and disables Save &amp; new.
        /// </summary>
        public bool IsEditMode { get; private set; }
        /// <summary>
        /// The object passed in for editing; UpdateFeldstueck writes the form values into this same
        /// instance, so the caller's reference shows the changed values as well.
        /// </summary>
        public Feldstueck CurrentFeldstueck { get; private set; }
        /// <summary>
        /// Starts as true to match the button's initial caption; each click on the toggle button
        /// flips it and swaps the caption. Saving reads it in GetPachtwertProHektar.
        /// </summary>
        private bool isPachtwertProHektarModus = true;

        /// <summary>
        /// Konstruktor des FieldEditWindow.
        /// </summary>
        /// <param name="dbPath">Der Pfad zur Datenbank.</param>
        /// <param name="feldstueck">Optional, das zu bearbeitende Feldstück.</param>
        public FieldEditWindow(string dbPath, Feldstueck feldstueck = null)
        {
            InitializeComponent();
            dbManager = new DatabaseManager(dbPath);
            // Has to run before LoadFeldstueckData, which selects combo entries by searching their
            // items; with empty lists no entry could be selected.
            InitializeDataSources();

            if (feldstueck != null)
            {
                IsEditMode = true;
                CurrentFeldstueck = feldstueck;
                LoadFeldstueckData(feldstueck);
                // Save & new is offered only when adding, since editing works on one existing
                // record.
                ButtonSaveACon.IsEnabled = false;
            }
        }

        /// <summary>
        /// Initialisiert die Datenquellen für die Comboboxen (Pächter, Verpächter, Gemeinden).
        /// </summary>
        private void InitializeDataSources()
        {
            cbPaechter.ItemsSource = dbManager.GetPächterKürzelListe();
            cbVerPaechter.ItemsSource = dbManager.GetVerpächterKürzelListe();
            cbGemeinde.ItemsSource = dbManager.GetGemeindeListe();
        }

        /// <summary>
        /// Event-Handler für den "Speichern"-Button.
        /// </summary>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            if (TrySaveEntries())
            {
                DialogResult = true;
                Close();
            }
        }

        /// <summary>
        /// Event-Handler für den "Speichern & Neue Eingabe"-Button.
        /// </summary>
        private void ButtonSaveACon_Click(object sender, RoutedEventArgs e)
        {
            if (TrySaveEntries())
            {
                ResetInputFields();
            }
        }

        /// <summary>
        /// Versucht die Eingabefelder zu speichern, nachdem die Gültigkeit der Eingaben überprüft wurde.
        /// </summary>
        /// <returns>True, wenn das Speichern erfolgreich war, sonst False.</returns>
        private bool TrySaveEntries()
        {
            // The raw texts go on unparsed; each save path splits or parses them on its own after
            // validation.
            string grundstuecksnummern = txtGrundstuecksnummer.Text;
            string flaechen = txtFlaeche.Text;

            if (ValidateInput())
            {
                if (IsEditMode)
                {
                    return UpdateFeldstueck(grundstuecksnummern, flaechen);
                }
                else
                {
                    return ProcessAndSaveEntries(grundstuecksnummern, flaechen);
                }
            }

            return false;
        }

        /// <summary>
        /// Event-Handler für den "Abbrechen"-Button.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Event-Handler für den "Pachtwert-Modus umschalten"-Button.
        /// </summary>
        private void TogglePachtwertModusButton_Click(object sender, RoutedEventArgs e)
        {
            isPachtwertProHektarModus = !isPachtwertProHektarModus;
            TogglePachtwertModusButton.Content = isPachtwertProHektarModus ? "Pachtwert pro Hektar" : "Gesamtpacht";
        }

        /// <summary>
        /// Lädt die Daten eines Feldstücks in die Eingabefelder.
        /// </summary>
        /// <param name="feldstueck">Das zu ladende Feldstück.</param>
        private void LoadFeldstueckData(Feldstueck feldstueck)
        {
            if (feldstueck == null) return;

            txtBezeichnung.Text = feldstueck.Bezeichnung;
            txtGrundstuecksnummer.Text = feldstueck.Grundstuecksnummer;
            txtFlaeche.Text = feldstueck.Flaeche.ToString();
            txtPachtwert.Text = feldstueck.Pachtwert.ToString();
            txtTauschpartner.Text = feldstueck.Tauschpartner;
            // FirstOrDefault gives null when no item has the stored Id, which leaves the box
            // unselected and makes ValidateInput reject the next save until a value is chosen.
            cbPaechter.SelectedItem = cbPaechter.Items.Cast<ComboBoxItemData>().FirstOrDefault(item => item.Id == feldstueck.PächterID);
            cbVerPaechter.SelectedItem = cbVerPaechter.Items.Cast<ComboBoxItemData>().FirstOrDefault(item => item.Id == feldstueck.VerpächterID);
            cbGemeinde.SelectedItem = cbGemeinde.Items.Cast<ComboBoxItemData>().FirstOrDefault(item => item.Id == feldstueck.KastralgemeindeID);
            dpBeginn.SelectedDate = feldstueck.Beginn;
            dpEnde.SelectedDate = feldstueck.Ende;
        }

        /// <summary>
        /// Setzt die Eingabefelder zurück.
        /// </summary>
        private void ResetInputFields()
        {
            txtBezeichnung.Text = string.Empty;
            txtGrundstuecksnummer.Text = string.Empty;
            txtFlaeche.Text = string.Empty;
            txtPachtwert.Text = string.Empty;
            txtTauschpartner.Text = string.Empty;
            // Index -1 clears the selection, so the next entry starts with the required boxes
            // empty again.
            cbPaechter.SelectedIndex = -1;
            cbVerPaechter.SelectedIndex = -1;
            cbGemeinde.SelectedIndex = -1;
            dpBeginn.SelectedDate = null;
            dpEnde.SelectedDate = null;
            // The rent mode and its button caption are left as they were.
            chkEnableEndDate.IsChecked = false;
        }

        /// <summary>
        /// Überprüft die Gültigkeit der Eingabefelder.
        /// </summary>
        /// <returns>True, wenn alle Eingaben gültig sind, sonst False.</returns>
        private bool ValidateInput()
        {
            // Checks run in this order and stop at the first failure, so one attempt shows at most
            // one message box.
            if (cbPaechter.SelectedItem == null || cbVerPaechter.SelectedItem == null || cbGemeinde.SelectedItem == null)
            {
                MessageBox.Show(Application.Current.Resources["RequiredFieldsErrorMessage"].ToString(), Application.Current.Resources["InputErrorTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Pachtwert is only checked for being non-empty here; a non-numeric value shows up
            // later as a parse exception caught by the save method.
            if (string.IsNullOrWhiteSpace(txtBezeichnung.Text) || string.IsNullOrWhiteSpace(txtGrundstuecksnummer.Text) || string.IsNullOrWhiteSpace(txtFlaeche.Text) || string.IsNullOrWhiteSpace(txtPachtwert.Text))
            {
                MessageBox.Show(Application.Current.Resources["RequiredFieldsErrorMessage"].ToString(), Application.Current.Resources["InputErrorTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Example: plot numbers "12;13" and areas "5;7" give two pieces each and pass; "12;13"
            // with "5" gives 2 against 1 and is rejected.
            string[] grundstuecksnummern = txtGrundstuecksnummer.Text.Split(';');
            string[] flaechen = txtFlaeche.Text.Split(';');

            if (grundstuecksnummern.Length != flaechen.Length)
            {
                MessageBox.Show(Application.Current.Resources["PlotNumberAreaCountErrorMessage"].ToString(), Application.Current.Resources["InputErrorTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            
            // Each piece must parse in the current culture; an empty piece, as from a trailing ";"
            // in "5;", fails here.
            if (!flaechen.All(f => double.TryParse(f, out _)))
            {
                MessageBox.Show(Application.Current.Resources["InvalidAreaValuesMessage"].ToString(), Application.Current.Resources["InputErrorTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // Only the start date is required; a missing end date is stored as DateTime.MaxValue
            // when saving.
            if (!dpBeginn.SelectedDate.HasValue)
            {
                MessageBox.Show(Application.Current.Resources["InvalidStartDateMessage"].ToString(), Application.Current.Resources["InputErrorTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }


            return true;
        }

        /// <summary>
        /// Verarbeitet und speichert die Eingabefelder.
        /// </summary>
        /// <param name="grundstuecksnummern">Das Eingabefeld für die Grundstücksnummern.</param>
        /// <param name="flaechen">Das Eingabefeld für die Flächen.</param>
        /// <returns>False when parsing or the database failed; the error has been shown.</returns>
        private bool ProcessAndSaveEntries(string grundstuecksnummern, string flaechen)
        {
            try
            {
                // Split with the same separator ValidateInput used, so both arrays have equal
                // length and index i pairs a plot number with its area.
                var parsedGrundstuecksnummern = grundstuecksnummern.Split(';');
                var parsedFlaechen = flaechen.Split(';').Select(double.Parse).ToArray();
                double pachtwert = GetPachtwertProHektar(parsedFlaechen.Sum());

                // One record per plot number, all sharing lessee, lessor, municipality,
                // designation, dates, rent and exchange partner; "12;13" with "5;7" adds plot 12
                // with area 5 and plot 13 with area 7.
                for (int i = 0; i < parsedGrundstuecksnummern.Length; i++)
                {
                    // The ?? 0 fallbacks cover a null selection, which ValidateInput already
                    // excludes before this point.
                    var feldstueck = new Feldstueck
                    {
                        PächterID = ((ComboBoxItemData)cbPaechter.SelectedItem)?.Id ?? 0,
                        VerpächterID = ((ComboBoxItemData)cbVerPaechter.SelectedItem)?.Id ?? 0,
                        KastralgemeindeID = ((ComboBoxItemData)cbGemeinde.SelectedItem)?.Id ?? 0,
                        Bezeichnung = txtBezeichnung.Text,
                        Grundstuecksnummer = parsedGrundstuecksnummern[i],
                        Flaeche = parsedFlaechen[i],
                        Beginn = dpBeginn.SelectedDate ?? DateTime.MinValue,
                        Ende = dpEnde.SelectedDate ?? DateTime.MaxValue,
                        Pachtwert = pachtwert,
                        Tauschpartner = txtTauschpartner.Text
                    };

                    // Each record is added by its own call; when a later step throws, the calls
                    // already made for earlier parcels are not undone here.
                    dbManager.AddFeldstueck(feldstueck);
                }

                // The count in the message is the number of plot numbers processed.
                MessageBox.Show(string.Format(Application.Current.Resources["FieldsSavedMessage"].ToString(), parsedGrundstuecksnummern.Length), Application.Current.Resources["SuccessTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                return true;
            }
            catch (Exception ex)
            {
                // Parse and database exceptions are shown with their message; the caller gets
                // false, so the window stays open with the input.
                MessageBox.Show(string.Format(Application.Current.Resources["FieldsSaveErrorMessage"].ToString(), ex.Message), Application.Current.Resources["ErrorTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }


        /// <summary>
        /// Pachtwert is stored per hectare, as the prints multiply it by the area. In "Gesamtpacht"
        /// mode the typed total is divided by the entry's total area, e.g. 600 over 2 + 1 ha gives
        /// 200 per hectare.
        /// </summary>
        private double GetPachtwertProHektar(double gesamtflaeche)
        {
            double pachtwert = double.Parse(txtPachtwert.Text);
            return isPachtwertProHektarModus ? pachtwert : pachtwert / gesamtflaeche;
        }

        /// <summary>
        /// Aktualisiert die Daten eines ausgewählten Feldstücks.
        /// </summary>
        /// <param name="grundstuecksnummer">Die aktualisierte Grundstücksnummer.</param>
        /// <param name="flaeche">Die aktualisierte Fläche.</param>
        /// <returns>False when parsing or the database failed; the error has been shown.</returns>
        private bool UpdateFeldstueck(string grundstuecksnummer, string flaeche)
        {
            try
            {
                // Works on the instance given to the constructor, not on a copy.
                var feldstueck = CurrentFeldstueck;
                feldstueck.PächterID = ((ComboBoxItemData)cbPaechter.SelectedItem)?.Id ?? 0;
                feldstueck.VerpächterID = ((ComboBoxItemData)cbVerPaechter.SelectedItem)?.Id ?? 0;
                feldstueck.KastralgemeindeID = ((ComboBoxItemData)cbGemeinde.SelectedItem)?.Id ?? 0;
                feldstueck.Bezeichnung = txtBezeichnung.Text;
                // The whole text is stored as one plot number; edit mode does not split, so one
                // record stays one record.
                feldstueck.Grundstuecksnummer = grundstuecksnummer;
                // Parsed as a single value, so a text containing ";" throws here and is reported
                // by the catch below.
                feldstueck.Flaeche = double.Parse(flaeche);
                // ValidateInput guarantees a start date, so the MinValue fallback is not reached
                // through TrySaveEntries.
                feldstueck.Beginn = dpBeginn.SelectedDate ?? DateTime.MinValue;
                feldstueck.Ende = dpEnde.SelectedDate ?? DateTime.MaxValue;
                feldstueck.Pachtwert = GetPachtwertProHektar(feldstueck.Flaeche);
                feldstueck.Tauschpartner = txtTauschpartner.Text;

                dbManager.UpdateFeldstueck(feldstueck);

                MessageBox.Show(Application.Current.Resources["FieldUpdatedMessage"].ToString(), Application.Current.Resources["SuccessTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Application.Current.Resources["FieldUpdateErrorMessage"].ToString(), ex.Message), Application.Current.Resources["ErrorTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
    }
}
