/*
 * Shows the program name, the executing assembly's version and two links in a fixed-size dialog,
 * and opens each link in the system's default handler.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;

namespace TerraAdmin
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            VersionTextBlock.Text = "Version: " + GetVersion();
        }

        private string GetVersion()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            // Falls back to a fixed version string when the assembly name carries no version.
            return version != null ? version.ToString() : "1.0.0.0";
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the shell choose the program for the address; marking the event
            // handled stops WPF from navigating itself.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.ToString())
            {
                UseShellExecute = true
            });
            e.Handled = true;
        }
    }
}
