/*
 * Sets what the rent statement reads from a lessee's folder DataPath/Personen/<Kürzel>: the tax
 * and gratitude texts, edited in CustomTextEditorWindow, and the logo and signature images, which
 * are copied there as logo.<ext> or signature.<ext>.
 */
using System.IO;
using System.Windows;
using Microsoft.Win32;
using TerraAdmin.Properties;

namespace TerraAdmin
{
    public partial class PaechterConfigWindow : Window
    {
        private string kuerzel;

        public PaechterConfigWindow(string dbPath, string kuerzel)
        {
            InitializeComponent();
            this.kuerzel = kuerzel;
        }

        private void TaxTextButton_Click(object sender, RoutedEventArgs e)
        {
            new CustomTextEditorWindow("TaxText", kuerzel).ShowDialog();
        }

        private void GratitudeTextButton_Click(object sender, RoutedEventArgs e)
        {
            new CustomTextEditorWindow("GratitudeText", kuerzel).ShowDialog();
        }

        private void LogoButton_Click(object sender, RoutedEventArgs e)
        {
            CopyImage("logo");
        }

        private void SignatureButton_Click(object sender, RoutedEventArgs e)
        {
            CopyImage("signature");
        }

        /// <summary>
        /// Copies the picked image into the lessee's folder as imageName plus its extension. An
        /// older image of another extension is removed, since the print takes the first of png,
        /// jpg, jpeg and bmp it finds.
        /// </summary>
        private void CopyImage(string imageName)
        {
            var openFileDialog = new OpenFileDialog { Filter = "Bilder (*.png;*.jpg;*.jpeg;*.bmp)|*.png;*.jpg;*.jpeg;*.bmp" };
            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }

            string folderPath = Path.Combine(Settings.Default.DataPath, "Personen", kuerzel);
            string extension = Path.GetExtension(openFileDialog.FileName).ToLowerInvariant();
            Directory.CreateDirectory(folderPath);
            foreach (var oldExtension in new[] { ".png", ".jpg", ".jpeg", ".bmp" })
            {
                if (oldExtension != extension)
                {
                    File.Delete(Path.Combine(folderPath, imageName + oldExtension));
                }
            }
            File.Copy(openFileDialog.FileName, Path.Combine(folderPath, imageName + extension), true);

            MessageBox.Show(Application.Current.Resources["ImageSavedMessage"].ToString(),
                            Application.Current.Resources["SuccessTitle"].ToString(),
                            MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
