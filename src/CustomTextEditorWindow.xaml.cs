/*
 * Edits a letter text: either a template file that is read when the window opens and written back
 * on Save, or, for the type "CustomMessage", free text that is only handed back to the caller
 * through EditedText. The text type given to the constructor decides which path LoadText and
 * SaveButton_Click take. The optional lessee abbreviation moves the file from the shared Templates
 * folder to that person's folder.
 */
using System;
using System.IO;
using System.Windows;

namespace TerraAdmin
{
    public partial class CustomTextEditorWindow : Window
    {
        /// <summary>
        /// Set by LoadText; it is the file that SaveButton_Click overwrites for every type except
        /// CustomMessage.
        /// </summary>
        private string _savePath;
        private string _paechterKuerzel;
        private string _textType;

        public string EditedText { get; private set; }

        public CustomTextEditorWindow(string textType, string paechterKuerzel = null)
        {
            InitializeComponent();
            _textType = textType;
            _paechterKuerzel = paechterKuerzel;

            // A custom message starts empty and never reads a file.
            if (_textType == "CustomMessage")
            {
                TextEditorTextBox.Text = string.Empty;
            }
            else
            {
                LoadText();
            }
        }

        private void LoadText()
        {
            string templatesPath = Path.Combine(Properties.Settings.Default.DataPath, "Templates");
            if (_paechterKuerzel != null)
            {
                // Example: with abbreviation "ABC" and TaxText the file is
                // DataPath\Personen\ABC\taxText.txt instead of DataPath\Templates\taxText.txt.
                templatesPath = Path.Combine(Properties.Settings.Default.DataPath, "Personen", _paechterKuerzel);
            }

            switch (_textType)
            {
                case "TaxText":
                    _savePath = Path.Combine(templatesPath, "taxText.txt");
                    break;
                case "GratitudeText":
                    _savePath = Path.Combine(templatesPath, "gratitudeText.txt");
                    break;
                case "CustomMessage":
                    break;
                default:
                    // Thrown from the constructor, so an unknown type keeps the window from
                    // opening.
                    throw new ArgumentException("Invalid text type");
            }

            // A missing file gives an empty editor; Save then creates the file if its folder
            // exists.
            if (File.Exists(_savePath))
            {
                TextEditorTextBox.Text = File.ReadAllText(_savePath);
                return;
            }

            TextEditorTextBox.Text = string.Empty;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (_textType == "CustomMessage")
            {
                EditedText = TextEditorTextBox.Text;
                DialogResult = true;
                Close();
                return;
            }

            // Replaces the whole file content; File.WriteAllText throws when the folder does not
            // exist.
            File.WriteAllText(_savePath, TextEditorTextBox.Text);
            MessageBox.Show(Application.Current.Resources["SettingsSavedMessage"].ToString(), Application.Current.Resources["SuccessTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        public string GetEditedText()
        {
            return TextEditorTextBox.Text;
        }
    }
}
