/*
 * Record of one cadastral community, where every field except the integer key, including postal
 * code and community number, is held as a string.
 */
namespace TerraAdmin.Models
{
    public class Kastralgemeinde
    {
        public int GemeindeID { get; set; }         // Primärschlüssel
        public string Postleitzahl { get; set; }    // PLZ der Gemeinde
        public string KG_Nr { get; set; }              // Kastralgemeindenummer
        public string Name { get; set; }             // Gemeindename
        public string Land { get; set; }            // Bundesland
    }
}
