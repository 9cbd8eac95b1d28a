/*
 * Pairs an integer key with a short text, which ToString returns.
 */
namespace TerraAdmin.Models
{
    public class ComboBoxItemData
    {
        public int Id { get; set; }             // z.B. PersonenID
        public string Kuerzel { get; set; }     // Anzeigename

        public override string ToString() => Kuerzel; // Für ComboBox-Anzeige
    }
}
