/*
 * Tests of the data paths the program's jobs rest on: persons, parcels, cadastral communities and
 * the data of the rent statement and the lessor list, each through DatabaseManager on a fresh
 * SQLite file in a temporary folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TerraAdmin.Models;
using Xunit;

namespace TerraAdmin.Tests
{
    public class DatabaseManagerTests : IDisposable
    {
        /// <summary>
        /// Each test gets a new instance of this class under xUnit, so each test works in its own
        /// folder under the temp path, named by a fresh GUID without dashes ("N" format), and no
        /// two tests share a database file.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "TerraAdminTests", Guid.NewGuid().ToString("N"));
        private readonly string dbPath;
        private readonly DatabaseManager db;

        public DatabaseManagerTests()
        {
            // The folder must exist before DatabaseManager is given a path inside it.
            Directory.CreateDirectory(folder);
            dbPath = Path.Combine(folder, "TerraAdminDB.sqlite");
            // Every test starts from a freshly created file;
            // NewDatabaseHasFourTablesAndOneVersionRow opens this same path a second time.
            db = new DatabaseManager(dbPath);
        }

        public void Dispose()
        {
            // Pooled SQLite connections can keep the file open, and the recursive delete may then
            // fail, so the pools are cleared first.
            SQLiteConnection.ClearAllPools();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Names are built from the code, e.g. "AB" gives "VorAB" and "NachAB", which later asserts
        /// compare against; the returned id is the one the manager finds for that code.
        /// </summary>
        private int AddPerson(string kuerzel, bool paechter, bool verpaechter, int anrede = 1)
        {
            db.AddPerson(new Person
            {
                AnredeCode = anrede, Vorname = "Vor" + kuerzel, Nachname = "Nach" + kuerzel, Strasse = "Weg 1",
                Postleitzahl = "1234", Ort = "Dorf", Tel = "", EMail = "", IBAN = "AT00", BIC = "BKAUATWW",
                Kuerzel = kuerzel, ZahlartCode = 1, IstPaechter = paechter, IstVerpaechter = verpaechter
            });
            return db.GetPersonIdByKuerzel(kuerzel);
        }

        /// <summary>
        /// Returns the id found by name, so community names within one test must differ, as "Au"
        /// and "Berg" do.
        /// </summary>
        private int AddGemeinde(string name)
        {
            db.AddKastralgemeinde(new Kastralgemeinde { Postleitzahl = "1234", KG_Nr = "55", Name = name, Land = "NÖ" });
            return db.GetGemeindeIdByName(name);
        }

        /// <summary>
        /// Start is always 2024-10-01 and Bezeichnung is "Acker " plus the number, e.g. "1" gives
        /// "Acker 1", which the statement test reads back.
        /// </summary>
        private Feldstueck NewFeld(int paechter, int verpaechter, int gemeinde, string nummer, double flaeche, double pachtwert, DateTime? ende = null)
        {
            return new Feldstueck
            {
                PächterID = paechter, VerpächterID = verpaechter, KastralgemeindeID = gemeinde, Bezeichnung = "Acker " + nummer,
                Grundstuecksnummer = nummer, Flaeche = flaeche, Beginn = new DateTime(2024, 10, 1), Ende = ende,
                Pachtwert = pachtwert, Tauschpartner = ""
            };
        }

        private int AddFeld(int paechter, int verpaechter, int gemeinde, string nummer, double flaeche = 1, double pachtwert = 100, DateTime? ende = null)
        {
            db.AddFeldstueck(NewFeld(paechter, verpaechter, gemeinde, nummer, flaeche, pachtwert, ende));
            // The new id is taken from the last row of GetFeldstuecke, which relies on the newest
            // parcel being listed last.
            return Convert.ToInt32(db.GetFeldstuecke().AsEnumerable().Last()["FeldstueckID"]);
        }

        private DataRow FeldRow(int feldstueckId)
        {
            // Yields null once the parcel is deleted, which the deletion tests check;
            // SingleOrDefault throws if two rows share an id.
            return db.GetFeldstuecke().AsEnumerable().SingleOrDefault(r => Convert.ToInt32(r["FeldstueckID"]) == feldstueckId);
        }

        [Fact]
        public void NewDatabaseHasFourTablesAndOneVersionRow()
        {
            // A second manager on the already created file; the single VersionInfo row asserted
            // below shows that reopening adds no version row.
            new DatabaseManager(dbPath);

            using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
            {
                conn.Open();
                var tables = new List<string>();
                // SQLite's own tables, whose names start with sqlite_, are left out, and ORDER BY
                // name makes the expected list alphabetical.
                using (var cmd = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' ORDER BY name", conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read()) tables.Add(reader.GetString(0));
                }
                Assert.Equal(new[] { "Feldstuecke", "Kastralgemeinden", "Personen", "VersionInfo" }, tables);
                using (var cmd = new SQLiteCommand("SELECT COUNT(*) FROM VersionInfo", conn))
                {
                    // SQLite returns COUNT(*) as a 64-bit integer, hence 1L and ToInt64.
                    Assert.Equal(1L, Convert.ToInt64(cmd.ExecuteScalar()));
                }
            }
        }

        [Fact]
        public async Task PersonsAreAddedUpdatedDeletedAndFoundByKuerzel()
        {
            int id = AddPerson("AB", paechter: true, verpaechter: false);
            Assert.True(id > 0);
            Assert.True(await db.CheckKuerzelExists("AB"));
            // "A" is a prefix of "AB" and must not count as existing, so codes are compared whole.
            Assert.False(await db.CheckKuerzelExists("A"));

            var person = db.GetPersonByKuerzel("AB");
            Assert.Equal(id, person.PersonenID);
            Assert.Equal("NachAB", person.Nachname);
            person.Nachname = "Huber";
            person.AnredeCode = 2;
            person.ZahlartCode = 2;
            person.IstVerpaechter = true;
            // Salutation, payment type and lessor flag change in one update; the tuple below
            // checks all of them plus that IstPaechter stayed true.
            db.UpdatePerson(person);

            var stored = db.GetPersonByKuerzel("AB");
            Assert.Equal(("Huber", 2, 2, true, true), (stored.Nachname, stored.AnredeCode, stored.ZahlartCode, stored.IstPaechter, stored.IstVerpaechter));
            Assert.Equal("Huber", db.GetPersonById(id).Nachname);

            // An unknown code gives id 0 and a null person rather than an exception.
            Assert.Equal(0, db.GetPersonIdByKuerzel("XY"));
            Assert.Null(db.GetPersonByKuerzel("XY"));

            db.DeletePerson(id);
            Assert.Equal(0, db.GetPersonen().Rows.Count);
            Assert.False(await db.CheckKuerzelExists("AB"));
        }

        [Fact]
        public void LesseeAndLessorListsFollowTheFlags()
        {
            int p = AddPerson("P", paechter: true, verpaechter: false);
            int v = AddPerson("V", paechter: false, verpaechter: true);
            int b = AddPerson("B", paechter: true, verpaechter: true);
            AddPerson("N", paechter: false, verpaechter: false);

            // Results follow insertion order, P before B; B, with both flags, appears in both
            // lists, and N, with neither, in none.
            Assert.Equal(new[] { "P", "B" }, db.GetPächterKürzelTexte());
            Assert.Equal(new[] { "V", "B" }, db.GetVerpächterKürzelTexte());
            Assert.Equal(new[] { p, b }, db.GetPächterKürzelListe().Select(i => i.Id));
            Assert.Equal(new[] { v, b }, db.GetVerpächterKürzelListe().Select(i => i.Id));
            Assert.Equal(new[] { p, b }, db.GetAllPaechter().Select(x => x.PersonenID));
            Assert.Equal(new[] { v, b }, db.GetAllVerpaechter().Select(x => x.PersonenID));
            Assert.Equal(b, db.GetPaechterById(b).PersonenID);
            // Looking up a lessee by the id of a person who is only a lessor gives null.
            Assert.Null(db.GetPaechterById(v));
        }

        [Fact]
        public void ParcelsKeepTheirEndDateOrNull()
        {
            int p = AddPerson("P", true, false);
            int v = AddPerson("V", false, true);
            int g = AddGemeinde("Au");
            int mitEnde = AddFeld(p, v, g, "1", ende: new DateTime(2030, 9, 30));
            int ohneEnde = AddFeld(p, v, g, "2");

            Assert.Equal(new DateTime(2030, 9, 30), Convert.ToDateTime(FeldRow(mitEnde)["Ende"]));
            // A missing end date reads back as DBNull in the DataTable but as a null DateTime? in
            // the typed list below.
            Assert.Equal(DBNull.Value, FeldRow(ohneEnde)["Ende"]);
            var felder = db.GetFelderForVerpaechter(v);
            Assert.Equal(new DateTime?[] { new DateTime(2030, 9, 30), null }, felder.Select(f => f.Ende));
            Assert.Equal(new DateTime(2024, 10, 1), felder[0].Beginn);
        }

        [Fact]
        public void ParcelsAreUpdatedRentUpdatedAndDeleted()
        {
            int p = AddPerson("P", true, false);
            int v = AddPerson("V", false, true);
            int g = AddGemeinde("Au");
            int id = AddFeld(p, v, g, "1", flaeche: 2, pachtwert: 100);
            int other = AddFeld(p, v, g, "2", flaeche: 3, pachtwert: 100);

            var feld = NewFeld(p, v, g, "1a", 2.5, 150, new DateTime(2031, 1, 1));
            // Setting the id turns the new object into the replacement for parcel id.
            feld.FeldstueckID = id;
            db.UpdateFeldstueck(feld);
            var row = FeldRow(id);
            Assert.Equal(("1a", 2.5, 150.0), (row["Grundstuecksnummer"].ToString(), Convert.ToDouble(row["Flaeche"]), Convert.ToDouble(row["Pachtwert"])));

            db.UpdateFeldstueckPachtwert(id, 220);
            row = FeldRow(id);
            Assert.Equal((220.0, "1a", 2.5), (Convert.ToDouble(row["Pachtwert"]), row["Grundstuecksnummer"].ToString(), Convert.ToDouble(row["Flaeche"])));
            // The other parcel keeps its rent, so the rent update touches only the given id.
            Assert.Equal(100.0, Convert.ToDouble(FeldRow(other)["Pachtwert"]));

            db.DeleteFeldstueck(id);
            Assert.Null(FeldRow(id));
            Assert.NotNull(FeldRow(other));
        }

        [Fact]
        public void JoinedViewDropsParcelOfDeletedCommunityAndCsvKeepsItsColumnOrder()
        {
            int p = AddPerson("P", true, false);
            int v = AddPerson("V", false, true);
            int au = AddGemeinde("Au");
            int berg = AddGemeinde("Berg");
            AddFeld(p, v, au, "1");
            AddFeld(p, v, berg, "2");

            // A community gone under a parcel, as in a file written without the foreign key check
            using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;Foreign Keys=False;"))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand("DELETE FROM Kastralgemeinden WHERE GemeindeID = @id", conn))
                {
                    cmd.Parameters.AddWithValue("@id", berg);
                    cmd.ExecuteNonQuery();
                }
            }

            // The parcel whose community is gone is missing from the joined view, leaving only
            // parcel "1".
            var view = db.GetFeldstueckeMitKuerzel();
            var only = Assert.Single(view.AsEnumerable());
            Assert.Equal(("P", "V", "Au", "1"), (only["PächterKürzel"].ToString(), only["VerpächterKürzel"].ToString(), only["GemeindeName"].ToString(), only["Grundstuecksnummer"].ToString()));

            var csv = db.GetFeldstueckeMitKuerzelCSV();
            // The CSV table has fixed columns in a fixed order, compared name by name.
            Assert.Equal(new[] { "PächterKürzel", "VerpächterKürzel", "Bezeichnung", "GemeindeName", "Grundstuecksnummer", "Flaeche", "Pachtwert", "Beginn", "Tauschpartner" },
                         csv.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Single(csv.Rows);
        }

        [Fact]
        public void CommunitiesAreAddedUpdatedDeletedAndFoundById()
        {
            int au = AddGemeinde("Au");
            // The lookup is given the community id as text, not KG_Nr ("55"); an id with no row
            // gives null.
            Assert.Equal("Au", db.GetKatastralgemeindeByNummer(au.ToString()).Name);
            Assert.Null(db.GetKatastralgemeindeByNummer("999"));

            db.UpdateKastralgemeinde(new Kastralgemeinde { GemeindeID = au, Postleitzahl = "4321", KG_Nr = "66", Name = "Aue", Land = "OÖ" });
            var gemeinde = db.GetKatastralgemeindeByNummer(au.ToString());
            Assert.Equal(("4321", "66", "Aue", "OÖ"), (gemeinde.Postleitzahl, gemeinde.KG_Nr, gemeinde.Name, gemeinde.Land));
            Assert.Equal(new[] { "Aue" }, db.GetGemeindeNamen());
            Assert.Equal(au, db.GetGemeindeListe().Single().Id);

            db.DeleteKastralgemeinde(au);
            Assert.Equal(0, db.GetKastralgemeinden().Rows.Count);
        }

        [Fact]
        public void CommunityCountsAsReferencedWhileAParcelUsesIt()
        {
            int p = AddPerson("P", true, false);
            int v = AddPerson("V", false, true);
            int au = AddGemeinde("Au");
            int berg = AddGemeinde("Berg");
            int feld = AddFeld(p, v, au, "1");

            Assert.True(db.IsKatastralgemeindeReferenced(au));
            Assert.False(db.IsKatastralgemeindeReferenced(berg));
            // Deleting a community still used by a parcel throws; once the parcel is gone the
            // community is no longer referenced.
            Assert.Throws<SQLiteException>(() => db.DeleteKastralgemeinde(au));
            db.DeleteFeldstueck(feld);
            Assert.False(db.IsKatastralgemeindeReferenced(au));
        }

        [Fact]
        public void StatementReadsOnlyTheFieldsOfOnePair()
        {
            int p = AddPerson("P", true, false);
            int q = AddPerson("Q", true, false);
            int v = AddPerson("V", false, true);
            int w = AddPerson("W", false, true);
            int g = AddGemeinde("Au");
            AddFeld(p, v, g, "1", flaeche: 1.5, pachtwert: 200);
            AddFeld(p, w, g, "2");
            AddFeld(q, v, g, "3");

            // Of the three parcels only "1" has both lessee P and lessor V; "2" has another
            // lessor, "3" another lessee. KG carries the community id as text.
            var feld = Assert.Single(db.GetFelderForCombination(p, v));
            Assert.Equal(("1", g.ToString(), "Acker 1", 1.5, 200.0), (feld.GrundstueckNummer, feld.KG, feld.Bezeichnung, feld.FlaecheInHa, feld.Betrag));
        }

        [Fact]
        public void LessorListSumsAreaAndRentPerLessorWithSalutation()
        {
            // The salutation text is read from the application resources, so the test supplies the
            // "Frau" entry that the name for salutation code 2 begins with.
            Application.Current.Resources["Frau"] = "Frau";
            int p = AddPerson("P", true, false);
            int v = AddPerson("V", false, true, anrede: 2);
            int w = AddPerson("W", false, true, anrede: 0);
            int q = AddPerson("Q", true, false);
            int g = AddGemeinde("Au");
            AddFeld(p, v, g, "1", flaeche: 1.5, pachtwert: 300);
            AddFeld(p, v, g, "2", flaeche: 2.0, pachtwert: 450);
            AddFeld(p, w, g, "3", flaeche: 1.0, pachtwert: 100);
            AddFeld(q, v, g, "4", flaeche: 9.0, pachtwert: 900);

            // Sorted by id because the result order is not fixed. For V under P: area 1.5 + 2.0 =
            // 3.5 and rent 300 + 450 = 750; parcel "4" belongs to lessee Q and is not counted.
            var list = db.GetVerpaechterForPaechter(p).OrderBy(i => i.PersonenID).ToList();

            Assert.Equal(2, list.Count);
            Assert.Equal((v, "Frau\nVorV NachV", "Weg 1\n1234 Dorf", 3.5, 750.0), (list[0].PersonenID, list[0].Name, list[0].Adresse, list[0].Flaeche, list[0].Pachtbetrag));
            // Salutation code 0 gives an empty first line, so the name starts with the line break.
            Assert.Equal("\nVorW NachW", list[1].Name);
            // V leases nothing as a lessee, so the list is empty.
            Assert.Empty(db.GetVerpaechterForPaechter(v));
        }

        [Fact]
        public void ParcelsAreFoundByLessorAndByPersonInEitherRole()
        {
            int p = AddPerson("P", true, false);
            int b = AddPerson("B", true, true);
            int v = AddPerson("V", false, true);
            int g = AddGemeinde("Au");
            AddFeld(p, b, g, "1");
            AddFeld(b, v, g, "2");
            AddFeld(p, v, g, "3");
            AddFeld(b, b, g, "4");

            // B is lessor of "1" and "4"; on "4" B is also lessee.
            Assert.Equal(new[] { "1", "4" }, db.GetFelderForVerpaechter(b).Select(f => f.Grundstuecksnummer));
            // By person, B's parcels in either role are returned, and "4", where B holds both
            // roles, appears once.
            Assert.Equal(new[] { "1", "2", "4" }, db.GetFelderForPerson("B").AsEnumerable().Select(r => r["Grundstuecksnummer"].ToString()));
            // An unknown code gives an empty table, not an exception.
            Assert.Empty(db.GetFelderForPerson("X").Rows.Cast<DataRow>());
        }

        [Fact]
        public void CodeFilterMatchesWholeCodesOnly()
        {
            int a = AddPerson("A", true, false);
            int ab = AddPerson("AB", true, false);
            int v = AddPerson("V", false, true);
            int vw = AddPerson("VW", false, true);
            int g = AddGemeinde("Au");
            AddFeld(a, v, g, "1");
            AddFeld(ab, v, g, "2");
            AddFeld(ab, vw, g, "3");

            // Each row becomes "lessee/lessor", sorted so the asserts don't depend on row order.
            string[] Filter(List<string> paechter, List<string> verpaechter) =>
                db.GetFeldstueckeMitPaechterVerpaechter(paechter, verpaechter).AsEnumerable()
                  .Select(r => r["Paechter"] + "/" + r["Verpaechter"]).OrderBy(s => s).ToArray();

            // "AB" does not pick up parcels of "A"; a null lessor list applies no lessor filter.
            Assert.Equal(new[] { "AB/V", "AB/VW" }, Filter(new List<string> { "AB" }, null));
            // "X" matches no one and does no harm; "V" does not match "VW", so parcel "3" stays
            // out.
            Assert.Equal(new[] { "A/V" }, Filter(new List<string> { "A", "X" }, new List<string> { "V" }));
            // Empty lists filter nothing, so all three parcels come back.
            Assert.Equal(new[] { "A/V", "AB/V", "AB/VW" }, Filter(new List<string>(), new List<string>()));
        }
    }
}
