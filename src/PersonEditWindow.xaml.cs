/*
 * Creates a new person or edits one passed in, saving through DatabaseManager and, for a new
 * person, making a folder under the configured data path named by the Kuerzel. The constructor
 * picks the mode: passing a Person switches to edit mode, fills the controls and locks the
 * Kuerzel. In edit mode, CurrentPerson gates the actions that need a stored PersonenID and
 * Kuerzel. The two role checkboxes decide which action buttons are shown. Both save buttons
 * validate first, build a fresh Person from the controls, then update or add it. Printing builds
 * one FlowDocument per tenant who has fields with this landlord and sends each through its own
 * print dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Printing;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using static TerraAdmin.Models.Person;
using TerraAdmin.Models;
using TerraAdmin.Properties;
using TerraAdmin.Resources;
using System.Windows.Controls;
using PasswordBox = System.Windows.Controls.PasswordBox;
using System.Printing.Interop;
using System.Diagnostics;

namespace TerraAdmin
{
    public partial class PersonEditWindow : Window
    {

        /// <summary>
        /// One DatabaseManager per dialog, built from the path given to the constructor and used
        /// for every query and save here.
        /// </summary>
        private DatabaseManager dbManager;
        /// <summary>
        /// Kept so the child windows for tenant settings and lease values open on the same database
        /// file.
        /// </summary>
        public string dbpath;

        // Property to check if window is in edit mode
        public bool IsEditMode { get; private set; }

        // Property to hold current person data
        public Person CurrentPerson { get; private set; }

        /// <summary>
        /// A null person means add mode: IsEditMode stays false, CurrentPerson stays null and the
        /// fields start empty.
        /// </summary>
        public PersonEditWindow(string dbPath, Person person = null)
        {
            InitializeComponent();
            dbManager = new DatabaseManager(dbPath);
            dbpath = dbPath;

            if (person != null)
            {
                IsEditMode = true;
                CurrentPerson = person;
                // Setting the checkboxes here already raises their Checked handlers, which show
                // some buttons before UpdateButtonVisibility runs.
                LoadPersonData(person); // Populate fields for editing
                // The Kuerzel names the person's folder under Personen, which the upload and
                // folder buttons rely on, so it stays fixed once the person exists.
                txtKuerzel.IsEnabled = false; // Prevent changes to Kuerzel in edit mode
                SetKuerzelStatusLabel(); // Set label accordingly
                // Only the plain save, which closes the dialog, is offered when editing.
                ButtonSaveACon.IsEnabled = false;
            }
            // Runs last so it sees the loaded checkbox states. It is the only place that also sets
            // ButtonData and ButtonDataEnter, because the checkbox handlers leave those two alone.
            // In add mode both boxes are unchecked, so all six buttons start collapsed.
            UpdateButtonVisibility(); // Update visibility based on checkbox states

        }
        private void UpdateButtonVisibility()
        {
            ButtonPSetting.Visibility = chkIstPaechter.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            ButtonPachtwert.Visibility = chkIstVerpaechter.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            ButtonLeaseAgree.Visibility = chkIstVerpaechter.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            ButtonData.Visibility = chkIstVerpaechter.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            ButtonDataEnter.Visibility = chkIstVerpaechter.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            ButtonLeasePrint.Visibility = chkIstVerpaechter.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// FindResource throws when the key is missing, so the catch puts a dash in the label
        /// rather than letting the constructor fail.
        /// </summary>
        private void SetKuerzelStatusLabel()
        {
            try
            {
                lblKuerzelStatus.Content = this.FindResource("KuerzelNotEditable")?.ToString() ?? "-";
                lblKuerzelStatus.Visibility = Visibility.Visible;
            }
            catch (ResourceReferenceKeyNotFoundException)
            {
                lblKuerzelStatus.Content = "-"; // Fallback if resource key is not found
            }
        }

        /// <summary>
        /// The Person from CreatePersonFromInput has no PersonenID. In edit mode it is copied from
        /// CurrentPerson so that UpdatePerson targets the stored row.
        /// </summary>
        private void SavePerson()
        {
            Person person = CreatePersonFromInput();

            if (IsEditMode)
            {
                // When updating an existing person
                person.PersonenID = CurrentPerson.PersonenID;
                dbManager.UpdatePerson(person);
            }
            else
            {
                // Adding a new person
                dbManager.AddPerson(person);
                // Runs after AddPerson, so if adding throws, no folder is created.
                CreatePersonFolder(person.Kuerzel); // Create directory only in add mode
            }

        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // When validation fails, ValidatePersonData has already shown the warning and the
            // dialog stays open with the input unchanged.
            if (ValidatePersonData())
            {
                SavePerson(); // Common logic for saving (either add or update)

                DialogResult = true; // Indicate success
                Close(); // Close the window only if saved
            }
        }

        /// <summary>
        /// The constructor disables this button in edit mode, so it normally runs in add mode.
        /// There it saves, clears the form and keeps the dialog open for the next person.
        /// </summary>
        private void ButtonSaveACon_Click(object sender, RoutedEventArgs e)
        {
            if (ValidatePersonData())
            {
                SavePerson(); // Common logic for saving (either add or update)


                // Unchecking the role boxes here fires their Unchecked handlers, and clearing the
                // Kuerzel starts a new availability check.
                ResetInputFields();

                ButtonSaveACon.IsEnabled = true; // Re-enable the save button
            }
        }

        public void LoadPersonData(Person person)
        {
            // A value with no matching item gives -1, which leaves the combo box with no
            // selection.
            cbAnrede.SelectedIndex = GetComboBoxIndexByText(cbAnrede, person.Anrede);
            txtVorname.Text = person.Vorname ?? "";
            txtNachname.Text = person.Nachname ?? "";
            txtStrasse.Text = person.Strasse ?? "";
            txtPostleitzahl.Text = person.Postleitzahl ?? "";
            txtOrt.Text = person.Ort ?? "";
            txtTel.Text = person.Tel ?? "";
            txtEMail.Text = person.EMail ?? "";
            txtIBAN.Text = person.IBAN ?? "";
            txtBIC.Text = person.BIC ?? "";
            txtKuerzel.Text = person.Kuerzel ?? "";
            cbZahlart.SelectedIndex = GetComboBoxIndexByText(cbZahlart, person.Zahlart);
            chkIstPaechter.IsChecked = person.IstPaechter;
            chkIstVerpaechter.IsChecked = person.IstVerpaechter;
        }

        /// <summary>
        /// Only ComboBoxItem entries are compared, by the string of their Content. The first exact,
        /// case-sensitive match wins.
        /// </summary>
        private int GetComboBoxIndexByText(ComboBox comboBox, string text)
        {
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                var item = comboBox.Items[i] as ComboBoxItem;
                if (item != null && item.Content.ToString() == text)
                {
                    return i;
                }
            }
            return -1; // Text not found
        }


        /// <summary>
        /// The combo boxes store their codes in each item's Tag, converted with Convert.ToInt32.
        /// With no selection, AnredeCode falls back to 0 and ZahlartCode to 2.
        /// </summary>
        private Person CreatePersonFromInput()
        {
            return new Person
            {
                AnredeCode = cbAnrede.SelectedIndex != -1 ? Convert.ToInt32(((ComboBoxItem)cbAnrede.SelectedItem).Tag) : 0,
                Vorname = txtVorname.Text,
                Nachname = txtNachname.Text,
                Strasse = txtStrasse.Text,
                Postleitzahl = txtPostleitzahl.Text,
                Ort = txtOrt.Text,
                Tel = txtTel.Text,
                EMail = txtEMail.Text,
                IBAN = txtIBAN.Text,
                BIC = txtBIC.Text,
                Kuerzel = txtKuerzel.Text,
                ZahlartCode = cbZahlart.SelectedIndex != -1 ? Convert.ToInt32(((ComboBoxItem)cbZahlart.SelectedItem).Tag) : 2,
                IstPaechter = chkIstPaechter.IsChecked == true,
                IstVerpaechter = chkIstVerpaechter.IsChecked == true
            };
        }

        private void ResetInputFields()
        {
            // Empty Text clears what the combo box shows, so ValidatePersonData depends on
            // SelectedIndex rather than Text.
            cbAnrede.Text = string.Empty;
            txtVorname.Text = string.Empty;
            txtNachname.Text = string.Empty;
            txtStrasse.Text = string.Empty;
            txtPostleitzahl.Text = string.Empty;
            txtOrt.Text = string.Empty;
            txtTel.Text = string.Empty;
            txtEMail.Text = string.Empty;
            txtIBAN.Text = string.Empty;
            txtBIC.Text = string.Empty;
            txtKuerzel.Text = string.Empty;
            cbZahlart.Text = string.Empty;
            chkIstPaechter.IsChecked = false;
            chkIstVerpaechter.IsChecked = false;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Each keystroke starts its own delayed check. The text is captured before the 300 ms
        /// wait, and only a check whose text is still current sets the label. In edit mode the
        /// Kuerzel is fixed and is its own, so no check runs and the constructor's label stays.
        /// </summary>
        private async void txtKuerzel_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsEditMode) return;
            string kuerzel = ((TextBox)sender).Text;
            await System.Threading.Tasks.Task.Delay(300); // Simple debounce

            // Green means the text is not found in the database, red means it is.
            bool kuerzelExists = await dbManager.CheckKuerzelExists(kuerzel);
            if (kuerzel != txtKuerzel.Text) return; // veraltete Prüfung
            lblKuerzelStatus.Foreground = kuerzelExists ? Brushes.Red : Brushes.Green;
            lblKuerzelStatus.Content = kuerzelExists ?
                   this.FindResource("KuerzelAlreadyUsed").ToString() :
                   this.FindResource("KuerzelEditable").ToString();
        }

        /// <summary>
        /// Assigning Text raises TextChanged again, but the second pass produces the same uppercase
        /// string. The caret is moved to the end because replacing Text resets it.
        /// </summary>
        private void txtBIC_TextChanged(object sender, TextChangedEventArgs e)
        {
            (sender as TextBox).Text = (sender as TextBox).Text.ToUpper();
            (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
        }

        private void txtIBAN_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // Spaces are removed and the text uppercased, then a space is placed after every group
            // of four. Example: "de89 37040044" becomes "DE8937040044", then "DE89 3704 0044 ",
            // and Trim drops the trailing space.
            string formattedIban = Regex.Replace(textBox.Text.Replace(" ", "").ToUpper(), ".{4}", "$0 ");
            textBox.Text = formattedIban.Trim();
            // Edits in the middle of the IBAN still leave the caret at the end, because the whole
            // text is rebuilt.
            textBox.CaretIndex = textBox.Text.Length;
        }

        private void chkIstPaechter_Checked(object sender, RoutedEventArgs e)
        {
            ButtonPSetting.Visibility = Visibility.Visible;
        }

        private void chkIstPaechter_Unchecked(object sender, RoutedEventArgs e)
        {
            ButtonPSetting.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Only three of the landlord buttons are toggled here. ButtonData and ButtonDataEnter
        /// follow the checkbox only through UpdateButtonVisibility.
        /// </summary>
        private void chkIstVerpaechter_Checked(object sender, RoutedEventArgs e)
        {
            ButtonPachtwert.Visibility = Visibility.Visible;
            ButtonLeaseAgree.Visibility = Visibility.Visible;
            ButtonLeasePrint.Visibility = Visibility.Visible;
        }

        private void chkIstVerpaechter_Unchecked(object sender, RoutedEventArgs e)
        {
            ButtonPachtwert.Visibility = Visibility.Collapsed;
            ButtonLeaseAgree.Visibility = Visibility.Collapsed;
            ButtonLeasePrint.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Required fields are a selected salutation, plus a surname and a Kuerzel that are not
        /// blank. A single warning covers any mix of missing fields.
        /// </summary>
        private bool ValidatePersonData()
        {
            bool isAnredeValid = cbAnrede.SelectedIndex > -1;
            bool isNachnameValid = !string.IsNullOrWhiteSpace(txtNachname.Text);
            bool isKuerzelValid = !string.IsNullOrWhiteSpace(txtKuerzel.Text);

            bool isValid = isAnredeValid && isNachnameValid && isKuerzelValid;

            if (!isValid)
            {
                MessageBox.Show(
                this.FindResource("ValidationErrorRequiredFields")?.ToString(), // Message
                this.FindResource("ValidationError")?.ToString(),              // Title
                MessageBoxButton.OK,
                MessageBoxImage.Warning
            );
            }

            return isValid;

        }

        /// <summary>
        /// Needs CurrentPerson, so it works only in edit mode. Because the Kuerzel box is locked
        /// there, txtKuerzel.Text is the loaded Kuerzel.
        /// </summary>
        private void ButtonPachtwert_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentPerson != null)
            {
                // Daten abrufen
                DataTable felderForPerson = dbManager.GetFelderForPerson(txtKuerzel.Text);

                // Ist das Feld leer? Wenn nicht, dann öffne das Fenster.
                if (felderForPerson != null && felderForPerson.Rows.Count > 0)
                {
                    // The lease value editor opens only when the query returned at least one row;
                    // a null or empty table shows the information message instead.
                    PachtwertBearbeitenWindow pachtwertBearbeitenWindow = new PachtwertBearbeitenWindow(this.dbpath, txtKuerzel.Text);
                    pachtwertBearbeitenWindow.ShowDialog();
                }
                else
                {
                    MessageBox.Show(Application.Current.Resources["NoFieldsDefinedMessage"].ToString(),
                    Application.Current.Resources["ErrorTitle"].ToString(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                }
            }
            else
            {
                MessageBox.Show(Application.Current.Resources["SaveRequiredMessage"].ToString(),
                Application.Current.Resources["ErrorTitle"].ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Only the person's own folder is made here. The Daten subfolder used by the upload and
        /// open buttons is created on the first upload.
        /// </summary>
        private void CreatePersonFolder(string kuerzel)
        {
            // Directory.CreateDirectory also creates any missing parent folders, so Personen does
            // not need to exist beforehand.
            string folderPath = Path.Combine(Settings.Default.DataPath, "Personen", kuerzel);

            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
        }

        private void UploadPachtvereinbarungButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "All Files|*.*"; // Show all files

            if (openFileDialog.ShowDialog() == true)
            {
                string selectedFilePath = openFileDialog.FileName;
                // Built from CurrentPerson.Kuerzel, so the person must have been opened for
                // editing.
                string targetFolderPath = Path.Combine(Settings.Default.DataPath, "Personen", CurrentPerson.Kuerzel, "Daten");

                if (!Directory.Exists(targetFolderPath))
                {
                    Directory.CreateDirectory(targetFolderPath);
                }

                // Copy the file to the target folder
                string targetFilePath = Path.Combine(targetFolderPath, Path.GetFileName(selectedFilePath));

                // Handle file name conflict
                int version = 1;
                // Finds a free name without overwriting. If "vertrag.pdf" exists, it tries
                // "vertrag_1.pdf", then "vertrag_2.pdf" and so on, always from the original base
                // name.
                while (File.Exists(targetFilePath))
                {
                    targetFilePath = Path.Combine(targetFolderPath, $"{Path.GetFileNameWithoutExtension(selectedFilePath)}_{version}{Path.GetExtension(selectedFilePath)}");
                    version++;
                }

                // The target name was checked as free just before, and File.Copy without the
                // overwrite flag does not replace an existing file.
                File.Copy(selectedFilePath, targetFilePath);
                MessageBox.Show(Application.Current.Resources["LeaseAgreementUploadSuccessMessage"].ToString(),
                Application.Current.Resources["SuccessTitle"].ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Opens the Daten folder that the upload button fills. Before the first upload it does not
        /// exist, and the warning is shown.
        /// </summary>
        private void ButtonDataEnter_Click(object sender, RoutedEventArgs e)
        {
            string dataFolderPath = Path.Combine(Settings.Default.DataPath, "Personen", CurrentPerson.Kuerzel, "Daten");

            if (Directory.Exists(dataFolderPath))
            {
                // Open the folder using the default file explorer application
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = dataFolderPath,
                    UseShellExecute = true,
                    Verb = "open"
                };
                // With UseShellExecute, Windows opens a folder path in the default file manager.
                Process.Start(startInfo);
            }
            else
            {
                MessageBox.Show(Application.Current.Resources["PersonDataFolderNotFoundMessage"].ToString(),
                Application.Current.Resources["FolderNotFoundTitle"].ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Opens the tenant settings for this person's Kuerzel on the same database. The window is
        /// modal, so this dialog waits until it closes.
        /// </summary>
        private void ButtonPSetting_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentPerson != null)
            {
                PaechterConfigWindow paechterConfigWindow = new PaechterConfigWindow(this.dbpath, CurrentPerson.Kuerzel);
                paechterConfigWindow.ShowDialog();
            }
            else
            {
                MessageBox.Show(Application.Current.Resources["SaveRequiredMessage"].ToString(),
                Application.Current.Resources["ErrorTitle"].ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Information);
            }
        }

        private void ButtonLeaseAgree_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentPerson != null)
            {
                // Only the Kuerzel is passed on; the editor gets no database path from here.
                TextEditorWindow textEditorWindow = new TextEditorWindow(CurrentPerson.Kuerzel);
                textEditorWindow.ShowDialog();
            }
            else
            {
                MessageBox.Show(Application.Current.Resources["SaveRequiredMessage"].ToString(),
                Application.Current.Resources["ErrorTitle"].ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Checks the landlord flag as loaded into CurrentPerson, not the current checkbox state.
        /// </summary>
        private void PrintPachtvereinbarungButton_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentPerson != null && CurrentPerson.IstVerpaechter)
            {

                // Fetch all "Paechter" (Pächter)
                List<Person> allPaechter = dbManager.GetAllPaechter();



                // Iterate through each "Paechter" (Pächter)
                foreach (var paechter in allPaechter)
                {
                    // Fetch Feld (field) details associated with the combination of Verpächter and Pächter
                    List<Feld> felderForCombination = dbManager.GetFelderForCombination(paechter.PersonenID, CurrentPerson.PersonenID);

                  

                    // Tenants with no fields for this landlord are skipped, so no document or
                    // print dialog appears for them.
                    if (felderForCombination.Count > 0)
                    {
                        // Each field becomes five semicolon-separated parts; area and amount use
                        // two decimals. CalculateTotalPachtwert reads parts 3 and 4 back by
                        // position, so a ';' in the number or description becomes a ','.
                        List<string> feldDatenStrings = felderForCombination.ConvertAll(
                        feld => $"{feld.GrundstueckNummer?.Replace(';', ',')};{dbManager.GetKatastralgemeindeByNummer(feld.KG)?.Name ?? feld.KG};{feld.Bezeichnung?.Replace(';', ',')};{feld.FlaecheInHa:F2};{feld.Betrag:F2}"
                        );

                        // Generate the agreement document for the current "Paechter" and print it
                        FlowDocument document = CreatePachtvereinbarung(paechter, CurrentPerson, feldDatenStrings, false);

                        // Each tenant's agreement gets its own print dialog, so the user confirms
                        // or cancels each printout separately.
                        PrintDocument(document, "Pachtvereinbarung Drucken");
                    }

                }
            }
            else
            {
                MessageBox.Show(Application.Current.Resources["SelectedPersonNotVerpaechterOrNoneSelectedMessage"].ToString(),
                Application.Current.Resources["ErrorTitle"].ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Static and free of window state, so it builds a document from the two people and the
        /// field strings alone.
        /// </summary>
        public static FlowDocument CreatePachtvereinbarung(Person paechter, Person verpaechter, List<string> feldDatenStrings, bool enableDuplex)
        {
            // An infinite ColumnWidth stops the FlowDocument from splitting its text into several
            // columns. The padding is 100 left and right and 50 top and bottom.
            FlowDocument document = new FlowDocument
            {
                PagePadding = new Thickness(100, 50, 100, 50),
                ColumnWidth = double.PositiveInfinity
            };

            DateTime today = DateTime.Now;
            // The total is computed from the same strings given to the table, so it matches the
            // rows that are printed.
            double totalPachtwert = CalculateTotalPachtwert(feldDatenStrings);

            // An empty paragraph goes first, ahead of the party details.
            document.Blocks.Add(new Paragraph(new Run("")));
            // The sections are added in this order, so the order of these calls is the order on
            // paper: landlord and tenant name blocks, each salutation above the name and street
            // above postcode and place.
            document.Blocks.Add(PrintSections.CreateVerpaechterPaechterInfoSection(
                verpaechter.Anrede + "\n" + verpaechter.Vorname + " " + verpaechter.Nachname,
                verpaechter.Strasse + "\n" + verpaechter.Postleitzahl + " " + verpaechter.Ort,
                paechter.Anrede + "\n" + paechter.Vorname + " " + paechter.Nachname,
                paechter.Strasse + "\n" + paechter.Postleitzahl + " " + paechter.Ort
            ));
            document.Blocks.Add(PrintSections.CreateEinleitungSection());
            document.Blocks.Add(PrintSections.CreatePaechterVerpaechterText());
            document.Blocks.Add(PrintSections.CreateTableSection(feldDatenStrings, 1, 42 , 70));
            document.Blocks.Add(PrintSections.CreatePachtbedingungenSection(paechter.Vorname + " " + paechter.Nachname, verpaechter.Vorname + " " + verpaechter.Nachname, totalPachtwert, DateTime.Now, verpaechter.Kuerzel));
            // The signature place is the tenant's town, with the date captured at the start of
            // this method.
            document.Blocks.Add(PrintSections.CreateOrtDatumUnterschriftSection(paechter.Ort, today));

            return document;
        }


        /// <summary>
        /// Each row adds area times amount. Example: "12;KG;Acker;1.50;200.00" adds 1.5 × 200 =
        /// 300. A part that fails to parse counts as 0, so that row adds nothing.
        /// </summary>
        private static double CalculateTotalPachtwert(List<string> feldDaten)
        {
            double total = 0;

            foreach (var feld in feldDaten)
            {
                string[] parts = feld.Split(';');
                // The strings were written with the current culture, and TryParse reads them with
                // the same culture.
                double.TryParse(parts[3], out double flaecheInHa);
                double.TryParse(parts[4], out double betrag);

                double pachtwert = flaecheInHa * betrag;
                total += pachtwert;
            }

            return total;
        }


        /// <summary>
        /// The page size is set only after the dialog closes, so pagination follows the printer and
        /// paper the user picked.
        /// </summary>
        private void PrintDocument(FlowDocument document, string description)
        {
            PrintDialog printDialog = new PrintDialog();

            if (printDialog.ShowDialog() == true)
            {
                document.PageHeight = printDialog.PrintableAreaHeight;
                document.PageWidth = printDialog.PrintableAreaWidth;
                // Set again because changing the page size can change how the columns are laid
                // out.
                document.ColumnWidth = double.PositiveInfinity;

                IDocumentPaginatorSource idpSource = document;
                // The description is the job name the print queue shows.
                printDialog.PrintDocument(idpSource.DocumentPaginator, description);
            }
        }
    }
}
