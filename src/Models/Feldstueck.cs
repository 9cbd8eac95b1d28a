/*
 * Stored form of one field parcel, linking tenant, landowner and cadastral community by integer
 * ID, with area, lease dates, rent value and exchange partner.
 */
using System;

namespace TerraAdmin.Models
{
    public class Feldstueck
    {
        public int FeldstueckID { get; set; }
        public int PächterID { get; set; }
        public int VerpächterID { get; set; }
        public string Bezeichnung { get; set; }
        public string Grundstuecksnummer { get; set; }
        public int KastralgemeindeID { get; set; }
        public double Flaeche { get; set; }
        public DateTime Beginn { get; set; }
        /// <summary>
        /// Nullable, so a lease may have no end date.
        /// </summary>
        public DateTime? Ende { get; set; }
        public double Pachtwert { get; set; }
        public string Tauschpartner { get; set; }
    }
}
