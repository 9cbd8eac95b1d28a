/*
 * Lists the parcels of one person (as lessee or lessor) and lets only their rent value be edited.
 * Save writes every row's rent through DatabaseManager.UpdateFeldstueckPachtwert and closes;
 * Cancel closes without writing.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace TerraAdmin
{
    public partial class PachtwertBearbeitenWindow : Window
    {
        private DatabaseManager dbManager;

        public PachtwertBearbeitenWindow(string dbPath, string kuerzel)
        {
            InitializeComponent();
            // Zahlen im Raster wie im übrigen Programm in der aktuellen Kultur lesen und zeigen
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            dbManager = new DatabaseManager(dbPath);
            FelderDataGrid.ItemsSource = dbManager.GetFelderForPerson(kuerzel).DefaultView;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // A cell still in edit mode is committed first, so its value is saved too.
            FelderDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            foreach (DataRowView row in (DataView)FelderDataGrid.ItemsSource)
            {
                dbManager.UpdateFeldstueckPachtwert(Convert.ToInt32(row["FeldstueckID"]), Convert.ToDouble(row["Pachtwert"]));
            }
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
