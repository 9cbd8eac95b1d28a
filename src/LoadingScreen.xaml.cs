/*
 * Small borderless window that App shows while settings and the data folder are prepared; App
 * closes it once the main window has loaded.
 */
using System.Windows;

namespace TerraAdmin
{
    public partial class LoadingScreen : Window
    {
        public LoadingScreen()
        {
            InitializeComponent();
        }
    }
}
