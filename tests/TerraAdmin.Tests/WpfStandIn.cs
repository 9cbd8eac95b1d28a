/*
 * Test stand-in, not part of the program: WPF does not load on Linux, so this file gives the few
 * WPF members that DatabaseManager.cs and Models/ name. MessageBox.Show does nothing, and
 * Application.Current.Resources is a plain dictionary that a test fills with the texts it reads.
 */
using System.Collections.Generic;

namespace System.Windows
{
    public enum MessageBoxButton { OK }

    public enum MessageBoxImage { Error }

    public static class MessageBox
    {
        public static void Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
        }
    }

    public class Application
    {
        public static Application Current { get; } = new Application();

        public Dictionary<object, object> Resources { get; } = new Dictionary<object, object>();
    }
}
