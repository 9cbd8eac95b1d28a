/*
 * One landowner's key, display name and address, with an area and a lease amount as doubles.
 */
namespace TerraAdmin.Models
{
    public class VerpächterInfo
    {
        public int PersonenID { get; set; }
        public string Name { get; set; }
        public string Adresse { get; set; }
        public double Flaeche { get; set; }
        public double Pachtbetrag { get; set; }
    }
}
