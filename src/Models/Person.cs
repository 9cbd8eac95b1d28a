/*
 * Holds one person record with contact, bank and payment data, where integer codes stand for
 * salutation and payment method. The read-only Anrede and Zahlart properties turn those codes into
 * display text by looking up keys in the running WPF application's resources, so they need
 * Application.Current set and the keys present.
 */
using System.Windows;

namespace TerraAdmin.Models
{
    public class Person
    {
        public int PersonenID { get; set; }
        public int AnredeCode { get; set; }
        public string Vorname { get; set; }
        public string Nachname { get; set; }
        public string Strasse { get; set; }
        public string Postleitzahl { get; set; }
        public string Ort { get; set; }
        public string Tel { get; set; }
        public string EMail { get; set; }
        public string IBAN { get; set; }
        public string BIC { get; set; }
        public string Kuerzel { get; set; }
        public int ZahlartCode { get; set; }
        /// <summary>
        /// The tenant and landowner flags are independent, so one person can be both, either or
        /// neither.
        /// </summary>
        public bool IstPaechter { get; set; }
        public bool IstVerpaechter { get; set; }

        // Nur Textwerte im ListView anzeigen
        public string Anrede => GetAnredeText(AnredeCode);
        public string Zahlart => GetZahlartText(ZahlartCode);

        /// <summary>
        /// Codes 1 to 4 map to resource keys, and any other code, such as 0, gives an empty string.
        /// </summary>
        private string GetAnredeText(int code)
        {
            switch (code)
            {
                case 1: return Application.Current.Resources["Herr"].ToString();
                case 2: return Application.Current.Resources["Frau"].ToString();
                case 3: return Application.Current.Resources["Familie"].ToString();
                case 4: return Application.Current.Resources["Firma"].ToString();
                default: return "";
            }
        }

        /// <summary>
        /// Only codes 1 and 2 are mapped, and other values give an empty string.
        /// </summary>
        private string GetZahlartText(int code)
        {
            switch (code)
            {
                case 1: return Application.Current.Resources["Überweisung"].ToString();
                case 2: return Application.Current.Resources["Bar"].ToString();
                default: return "";
            }
        }
    }
}
