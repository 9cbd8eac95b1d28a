/*
 * Display form of a field parcel that carries the tenant and landowner short codes and the
 * community name next to their IDs, so a list can show readable text.
 */
using System;

namespace TerraAdmin.Models
{
    // Anzeige-Binding für Maske Feldstuecke
    public class FeldstueckmitKuerzel
    {
        public int FeldstueckID { get; set; }
        public int PächterID { get; set; }
        public string PächterKu { get; set; }
        public int VerpächterID { get; set; }
        public string VerpächterKu { get; set; }
        public string Bezeichnung { get; set; }
        public string Grundstuecksnummer { get; set; }
        public int KastralgemeindeID { get; set; }
        public string GemeindeName { get; set; }
        public double Flaeche { get; set; }
        public DateTime Beginn { get; set; }
        /// <summary>
        /// Unlike Feldstueck.Ende, this is not nullable, so a parcel without an end date needs some
        /// DateTime value here.
        /// </summary>
        public DateTime Ende { get; set; }
        public double Pachtwert { get; set; }
        public string Tauschpartner { get; set; }
    }
}
