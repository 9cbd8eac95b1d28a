/*
 * Edits a fixed list of twenty lease condition lines, either for one tenant identified by a
 * kuerzel or for the shared default template when none is given. The constructor builds the slots
 * and fills them from the tenant's condition.txt if it exists, otherwise from the default
 * template. Saving writes all slots back, one line each, to the tenant file or to the template.
 * Placeholder buttons start a text drag, and the condition text boxes insert the dropped text at
 * the caret.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TerraAdmin.Properties;

namespace TerraAdmin
{
    /// <summary>
    /// Interaktionslogik für TextEditorWindow.xaml
    /// </summary>
    public partial class TextEditorWindow : Window
    {
        /// <summary>
        /// Null or empty selects the default template when saving.
        /// </summary>
        private string personKuerzel;

        public ObservableCollection<Condition> Conditions { get; set; }

        public TextEditorWindow(string kuerzel = null)
        {
            InitializeComponent();

            // Setze die Person-Kürzel, falls angegeben
            this.personKuerzel = kuerzel;

            Conditions = new ObservableCollection<Condition>();
            // Twenty slots whatever the file holds; each label is the localized Bedingung text
            // plus the number, e.g. the third ends in " 3:".
            for (int i = 1; i <= 20; i++)
            {
                Conditions.Add(new Condition { ConditionText = $"{Application.Current.Resources["Bedingung"]} {i}:", ConditionValue = string.Empty });
            }

            ConditionsItemsControl.ItemsSource = Conditions;

            // Lade die Pachtvereinbarungen aus den Dateien
            LoadPachtvereinbarungen();
        }

        private void LoadPachtvereinbarungen()
        {
            // Pfad zur spezifischen condition.txt der Person oder zur Standardvereinbarung
            string personConditionsPath = Path.Combine(Settings.Default.DataPath, "Personen", personKuerzel ?? string.Empty, "condition.txt");
            string defaultConditionsPath = Path.Combine(Settings.Default.DataPath, "Templates", "default_condition.txt");
            // An empty segment adds nothing to Path.Combine, so without a kuerzel the first
            // candidate is condition.txt directly under Personen.
            string pathToUse = File.Exists(personConditionsPath) ? personConditionsPath : defaultConditionsPath;

            if (File.Exists(pathToUse))
            {
                var allLines = File.ReadAllLines(pathToUse);

                for (int i = 0; i < allLines.Length; i++)
                {
                    // Line i fills slot i; lines past the twentieth are ignored, and missing lines
                    // leave the remaining slots empty.
                    if (i < Conditions.Count)
                    {
                        Conditions[i].ConditionValue = allLines[i];
                    }
                }
            }
            else
            {
                MessageBox.Show(Application.Current.Resources["NoPachtvereinbarungFoundMessage"].ToString(), Application.Current.Resources["ErrorTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Speichern der Pachtvereinbarungen in eine Datei
            string filePath = string.IsNullOrEmpty(personKuerzel)
                                      ? Path.Combine(Settings.Default.DataPath, "Templates", "default_condition.txt")
                                      : Path.Combine(Settings.Default.DataPath, "Personen", personKuerzel, "condition.txt");

            // All twenty slots are written, empty ones as blank lines, so line positions match the
            // slots on the next load.
            string[] conditionsArray = new string[Conditions.Count];
            for (int i = 0; i < Conditions.Count; i++)
            {
                conditionsArray[i] = Conditions[i].ConditionValue;
            }

            // Replaces the whole file; the target folder has to exist already.
            File.WriteAllLines(filePath, conditionsArray);

            // Erfolgsmeldung anzeigen
            MessageBox.Show(Application.Current.Resources["PachtvereinbarungenSavedMessage"].ToString(), Application.Current.Resources["SuccessTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Information);

            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void TextBox_PreviewDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.Text))
            {
                var textBox = sender as TextBox;
                string droppedText = e.Data.GetData(DataFormats.Text).ToString();
                int caretIndex = textBox.CaretIndex;
                // Inserts at the caret rather than at the drop point, then moves the caret past
                // the insert: a caret at 4 and a 6-character placeholder leave it at 10.
                textBox.Text = textBox.Text.Insert(caretIndex, droppedText);
                textBox.CaretIndex = caretIndex + droppedText.Length;
                textBox.Focus();
                // Handled, so the TextBox does not insert the text a second time at the drop point.
                e.Handled = true;
            }
        }

        private void PlaceholderButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Button;
            // The Tag holds the text that is dragged and finally inserted.
            string displayValue = button.Tag.ToString(); // Holen des angezeigten Platzhalters
            DataObject data = new DataObject(DataFormats.Text, displayValue); // Übertragen des angezeigten Platzhalters
            DragDrop.DoDragDrop(button, data, DragDropEffects.Copy);
            // Marking the press handled keeps the button from processing it as a click.
            e.Handled = true;
        }

        public class Condition
        {
            public string ConditionText { get; set; }
            public string ConditionValue { get; set; }
        }
    }
}
