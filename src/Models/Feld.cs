/*
 * One parcel row with number, community as text, description, area in hectares and an amount.
 */
namespace TerraAdmin.Models
{
    public class Feld
    {
        public string GrundstueckNummer { get; set; }
        public string KG { get; set; }
        public string Bezeichnung { get; set; }
        public double FlaecheInHa { get; set; }
        public double Betrag { get; set; }
    }
}
