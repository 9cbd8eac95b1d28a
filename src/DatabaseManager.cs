/*
 * Keeps the farmland lease data in one SQLite file and creates that file with its four tables the
 * first time an instance is built for a path that does not exist yet. Almost every method builds
 * its own short-lived connection from the stored path, runs one parameterised statement and closes
 * the connection when its using block ends, so calls share no open state and can come in any order
 * after construction. For each table, the Add and Update methods share one binder that maps model
 * properties to named parameters, and Update appends the key parameter afterwards. Reads return
 * detached DataTables for grids and export, string or id/code lists for combo boxes, or model
 * objects built row by row from a data reader.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TerraAdmin.Models;

public class DatabaseManager
{
    /// <summary>
    /// Static, so every DatabaseManager instance shares this one connection. It is built from the
    /// path of whichever instance first calls OpenConnection and is then reused unchanged, even by
    /// instances with another path. The data methods below open their own connections and do not
    /// touch this field.
    /// </summary>
    private static SQLiteConnection connection;
    /// <summary>
    /// Set once by the constructor; every connection string in the class is built from it, so all
    /// reads and writes of an instance go to this one file.
    /// </summary>
    private string dbPath;

    public DatabaseManager(string path)
    {
        dbPath = path;
        // Runs before any query can be made, so a new instance always has a database file to open,
        // with tables when the file was created here.
        InitializeDatabase();
    }

    private void InitializeDatabase()
    {
        // Schema creation is tied to the file being absent: an existing file is used as it is, and
        // CreateTables never runs for it, even if tables are missing.
        if (!System.IO.File.Exists(dbPath))
        {
            // CreateFile only makes an empty file; the tables are written by CreateTables through
            // a separate connection right after.
            SQLiteConnection.CreateFile(dbPath);
            CreateTables();
        }
    }

    public void CloseConnection()
    {
        // Closing only when the shared connection exists and is open means calling this before
        // OpenConnection, or twice, does nothing.
        if (connection != null && connection.State == ConnectionState.Open)
        {
            connection.Close();
        }
    }

    public void OpenConnection()
    {
        // The shared connection is created lazily on the first call and then kept, so later calls
        // only reopen it when it has been closed.
        if (connection == null)
        {
            connection = new SQLiteConnection($"Data Source={dbPath};Version=3;");
        }
        if (connection.State == ConnectionState.Closed)
        {
            connection.Open();
        }
    }

    // Datenbanktabellen definieren und erstellen
    private void CreateTables()
    {
        // Uses its own connection rather than the shared static one, so table creation does not
        // depend on OpenConnection having been called.
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();

            // SQL-Befehle zum Erstellen der Tabellen
            string createPersonenTable = @"
        CREATE TABLE IF NOT EXISTS Personen (
            PersonenID INTEGER PRIMARY KEY AUTOINCREMENT,
            AnredeCode INTEGER,
            Vorname TEXT,
            Nachname TEXT,
            Strasse TEXT,
            Postleitzahl TEXT,
            Ort TEXT,
            Tel TEXT,
            EMail TEXT,
            IBAN TEXT,
            BIC TEXT,
            Kuerzel TEXT,
            ZahlartCode INTEGER,
            IstVerpaechter BOOLEAN,
            IstPaechter BOOLEAN
        )";

            // The bundled native SQLite (e_sqlite3) checks foreign keys on every connection, so a
            // person or community that parcels still name cannot be deleted; the callers delete
            // the parcels first or ask IsKatastralgemeindeReferenced. Feldstuecke can still name
            // Kastralgemeinden before that table is created, as the check runs on writes only.
            string createFeldstueckeTable = @"
        CREATE TABLE IF NOT EXISTS Feldstuecke (
            FeldstueckID INTEGER PRIMARY KEY AUTOINCREMENT,
            PächterID INTEGER,
            VerpächterID INTEGER,
            Bezeichnung TEXT,
            Grundstuecksnummer TEXT,
            KastralgemeindeID INTEGER,
            Flaeche REAL,
            Beginn DATE,
            Ende DATE NULL,
            Pachtwert REAL,
            Tauschpartner TEXT,
            FOREIGN KEY (PächterID) REFERENCES Personen(PersonenID),
            FOREIGN KEY (VerpächterID) REFERENCES Personen(PersonenID),
            FOREIGN KEY (KastralgemeindeID) REFERENCES Kastralgemeinden(GemeindeID)
        )";

            string createKastralgemeindenTable = @"
        CREATE TABLE IF NOT EXISTS Kastralgemeinden (
            GemeindeID INTEGER PRIMARY KEY AUTOINCREMENT,
            Postleitzahl TEXT,
            KG_Nr Text,
            Name TEXT,
            Land TEXT
        )";
            // UpdateDate is filled by SQLite from CURRENT_TIMESTAMP when a row is inserted without
            // it, so InsertInitialVersion only has to supply the version text.
            string createVersionInfoTable = @"
        CREATE TABLE IF NOT EXISTS VersionInfo (
            Id INTEGER PRIMARY KEY AUTOINCREMENT,
            VersionNumber TEXT NOT NULL,
            UpdateDate TIMESTAMP DEFAULT CURRENT_TIMESTAMP
        )";
            // IF NOT EXISTS in every statement makes each one a no-op on a table that already
            // exists; VersionInfo must exist before InsertInitialVersion runs, hence its place
            // last.
            ExecuteNonQuery(conn, createPersonenTable);
            ExecuteNonQuery(conn, createFeldstueckeTable);
            ExecuteNonQuery(conn, createKastralgemeindenTable);
            ExecuteNonQuery(conn, createVersionInfoTable);
            InsertInitialVersion(conn); // Hier aufrufen
        }
    }

    private void ExecuteNonQuery(SQLiteConnection conn, string sqlCommand)
    {
        using (var cmd = new SQLiteCommand(sqlCommand, conn))
        {
            cmd.ExecuteNonQuery();
        }
    }
    private void InsertInitialVersion(SQLiteConnection conn)
    {
        using (var cmd = new SQLiteCommand(conn))
        {
            // INSERT ... SELECT with WHERE NOT EXISTS adds the initial version row only while
            // VersionInfo is empty, so running this again never adds a second row.
            cmd.CommandText = "INSERT INTO VersionInfo (VersionNumber) SELECT '1.0.0' WHERE NOT EXISTS (SELECT 1 FROM VersionInfo)";
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// PersonenID is not bound: AUTOINCREMENT assigns it, starting at 1. The new id is not
    /// returned, so a caller needing it has to look it up afterwards, for example with
    /// GetPersonIdByKuerzel.
    /// </summary>
    public void AddPerson(Person person)
    {
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = @"
            INSERT INTO Personen (AnredeCode, Vorname, Nachname, Strasse, Postleitzahl, Ort, Tel, EMail, IBAN, BIC, Kuerzel, ZahlartCode, IstVerpaechter, IstPaechter) 
            VALUES (@AnredeCode, @Vorname, @Nachname, @Strasse, @Postleitzahl, @Ort, @Tel, @EMail, @IBAN, @BIC, @Kuerzel, @ZahlartCode, @IstVerpaechter, @IstPaechter)";
                BindPersonParameters(cmd, person);

                cmd.ExecuteNonQuery();
            }
        }
    }

    public DataTable GetPersonen()
    {
        // Returns every column of every person as a detached table; rows come in whatever order
        // SQLite returns them, since there is no ORDER BY.
        return GetDataTable("SELECT * FROM Personen");
    }

    /// <summary>
    /// Overwrites all fourteen data columns of the row matching person.PersonenID with the values
    /// of the passed object, so fields left at their defaults in the object replace stored values.
    /// </summary>
    public void UpdatePerson(Person person)
    {
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = @"
            UPDATE Personen SET 
                AnredeCode=@AnredeCode, 
                Vorname=@Vorname, 
                Nachname=@Nachname, 
                Strasse=@Strasse, 
                Postleitzahl=@Postleitzahl, 
                Ort=@Ort,
                Tel=@Tel,
                EMail=@EMail,
                IBAN=@IBAN, 
                BIC=@BIC, 
                Kuerzel=@Kuerzel, 
                ZahlartCode=@ZahlartCode, 
                IstVerpaechter=@IstVerpaechter, 
                IstPaechter=@IstPaechter 
            WHERE PersonenID=@PersonenID";

                BindPersonParameters(cmd, person);
                // The key parameter is added after the shared binder because the INSERT in
                // AddPerson has no @PersonenID. If no row has that id, the statement changes zero
                // rows and raises no error.
                cmd.Parameters.AddWithValue("@PersonenID", person.PersonenID);
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Shared by AddPerson and UpdatePerson, so every name here must match a placeholder in both
    /// SQL texts; a new column has to be added to both statements and to this method together.
    /// </summary>
    private void BindPersonParameters(SQLiteCommand cmd, Person person)
    {
        cmd.Parameters.AddWithValue("@AnredeCode", person.AnredeCode);
        cmd.Parameters.AddWithValue("@Vorname", person.Vorname);
        cmd.Parameters.AddWithValue("@Nachname", person.Nachname);
        cmd.Parameters.AddWithValue("@Strasse", person.Strasse);
        cmd.Parameters.AddWithValue("@Postleitzahl", person.Postleitzahl);
        cmd.Parameters.AddWithValue("@Ort", person.Ort);
        cmd.Parameters.AddWithValue("@Tel", person.Tel);
        cmd.Parameters.AddWithValue("@EMail", person.EMail);
        cmd.Parameters.AddWithValue("@IBAN", person.IBAN);
        cmd.Parameters.AddWithValue("@BIC", person.BIC);
        cmd.Parameters.AddWithValue("@Kuerzel", person.Kuerzel);
        cmd.Parameters.AddWithValue("@ZahlartCode", person.ZahlartCode);
        cmd.Parameters.AddWithValue("@IstVerpaechter", person.IstVerpaechter);
        cmd.Parameters.AddWithValue("@IstPaechter", person.IstPaechter);
    }


    /// <summary>
    /// Only the person row is removed; while parcels still name this id as lessee or lessor, the
    /// foreign key check makes the delete throw.
    /// </summary>
    public void DeletePerson(int personenId)
    {
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "DELETE FROM Personen WHERE PersonenID=@PersonenID";
                cmd.Parameters.AddWithValue("@PersonenID", personenId);
                cmd.ExecuteNonQuery();
            }
        }
    }

    // Feldstück-Methoden
    public void AddFeldstueck(Feldstueck feldstueck)
    {
        // FeldstueckID is left to AUTOINCREMENT; the parameter names contain umlauts and must
        // match BindFeldstueckParameters character for character.
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = @"
                INSERT INTO Feldstuecke (PächterID, VerpächterID, Bezeichnung, Grundstuecksnummer, KastralgemeindeID, Flaeche, Beginn, Ende, Pachtwert, Tauschpartner) 
                VALUES (@PächterID, @VerpächterID, @Bezeichnung, @Grundstuecksnummer, @KastralgemeindeID, @Flaeche, @Beginn, @Ende, @Pachtwert, @Tauschpartner)";
                BindFeldstueckParameters(cmd, feldstueck);

                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Replaces all ten data columns of the parcel with id feldstueck.FeldstueckID;
    /// UpdateFeldstueckPachtwert is the narrower variant that touches only the rent.
    /// </summary>
    public void UpdateFeldstueck(Feldstueck feldstueck)
    {
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = @"
            UPDATE Feldstuecke SET 
                PächterID=@PächterID, 
                VerpächterID=@VerpächterID, 
                Bezeichnung=@Bezeichnung, 
                Grundstuecksnummer=@Grundstuecksnummer, 
                KastralgemeindeID=@KastralgemeindeID, 
                Flaeche=@Flaeche, 
                Beginn=@Beginn, 
                Ende=@Ende, 
                Pachtwert=@Pachtwert, 
                Tauschpartner=@Tauschpartner 
            WHERE FeldstueckID=@FeldstueckID";

                BindFeldstueckParameters(cmd, feldstueck);
                // Appended after the shared binder because the INSERT in AddFeldstueck has no key
                // placeholder; an id with no row changes nothing and raises no error.
                cmd.Parameters.AddWithValue("@FeldstueckID", feldstueck.FeldstueckID);
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Deletes only the parcel row; persons and communities it referenced are left as they are.
    /// </summary>
    public void DeleteFeldstueck(int feldstueckId)
    {
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "DELETE FROM Feldstuecke WHERE FeldstueckID=@FeldstueckID";
                cmd.Parameters.AddWithValue("@FeldstueckID", feldstueckId);
                cmd.ExecuteNonQuery();
            }
        }
    }
    public DataTable GetFeldstuecke()
    {
        // Raw parcel rows with ids only; GetFeldstueckeMitKuerzel is the variant that resolves the
        // ids to codes and community names.
        return GetDataTable("SELECT * FROM Feldstuecke");
    }

    private void BindFeldstueckParameters(SQLiteCommand cmd, Feldstueck feldstueck)
    {
        cmd.Parameters.AddWithValue("@PächterID", feldstueck.PächterID);
        cmd.Parameters.AddWithValue("@VerpächterID", feldstueck.VerpächterID);
        cmd.Parameters.AddWithValue("@Bezeichnung", feldstueck.Bezeichnung);
        cmd.Parameters.AddWithValue("@Grundstuecksnummer", feldstueck.Grundstuecksnummer);
        cmd.Parameters.AddWithValue("@KastralgemeindeID", feldstueck.KastralgemeindeID);
        cmd.Parameters.AddWithValue("@Flaeche", feldstueck.Flaeche);
        // Dates are stored as text in a year-month-day pattern with a four-digit year and
        // zero-padded month and day, so text comparison and sorting follow date order, and
        // GetDateTime can parse them back.
        cmd.Parameters.AddWithValue("@Beginn", feldstueck.Beginn.ToString("yyyy-MM-dd"));
        // An open-ended lease has no Ende; binding DBNull stores SQL NULL, which
        // GetFelderForVerpaechter turns back into a null DateTime with IsDBNull.
        if (feldstueck.Ende != null)
        {
            cmd.Parameters.AddWithValue("@Ende", feldstueck.Ende.Value.ToString("yyyy-MM-dd"));
        }
        else
        {
            cmd.Parameters.AddWithValue("@Ende", DBNull.Value);
        }
        cmd.Parameters.AddWithValue("@Pachtwert", feldstueck.Pachtwert);
        cmd.Parameters.AddWithValue("@Tauschpartner", feldstueck.Tauschpartner);
    }


    /// <summary>
    /// All three joins are inner joins, so a parcel only appears if its lessee, its lessor and its
    /// community all exist. For example, a parcel whose KastralgemeindeID is 0 or points at a
    /// deleted community is left out of this table entirely.
    /// </summary>
    public DataTable GetFeldstueckeMitKuerzel()
    {
        string sqlQuery = @"
    SELECT 
        f.FeldstueckID, 
        f.Bezeichnung, 
        f.Grundstuecksnummer, 
        f.Flaeche, 
        f.Beginn, 
        f.Ende, 
        f.Pachtwert, 
        f.Tauschpartner,
        f.PächterID, 
        p.Kuerzel AS PächterKürzel,
        f.VerpächterID, 
        v.Kuerzel AS VerpächterKürzel,
        f.KastralgemeindeID,
        g.Name AS GemeindeName
    FROM 
        Feldstuecke f
        JOIN Personen p ON f.PächterID = p.PersonenID
        JOIN Personen v ON f.VerpächterID = v.PersonenID
        JOIN Kastralgemeinden g ON f.KastralgemeindeID = g.GemeindeID";

        return GetDataTable(sqlQuery);
    }

    /// <summary>
    /// Same joins as GetFeldstueckeMitKuerzel, but only code and text columns in a fixed order for
    /// export: no ids and no Ende column, with Beginn after Pachtwert. A consumer writing columns
    /// by position depends on this order.
    /// </summary>
    public DataTable GetFeldstueckeMitKuerzelCSV()
    {
        string sqlQuery = @"
    SELECT 
        p.Kuerzel AS PächterKürzel,
        v.Kuerzel AS VerpächterKürzel,
        f.Bezeichnung,
        g.Name AS GemeindeName,
        f.Grundstuecksnummer, 
        f.Flaeche,
        f.Pachtwert,  
        f.Beginn,
        f.Tauschpartner
    FROM 
        Feldstuecke f
        JOIN Personen p ON f.PächterID = p.PersonenID
        JOIN Personen v ON f.VerpächterID = v.PersonenID
        JOIN Kastralgemeinden g ON f.KastralgemeindeID = g.GemeindeID";

        return GetDataTable(sqlQuery);
    }


    /// <summary>
    /// GemeindeID is assigned by AUTOINCREMENT and not returned; the four parameters are bound here
    /// directly with the same names BindKastralgemeindeParameters uses.
    /// </summary>
    public void AddKastralgemeinde(Kastralgemeinde kastralgemeinde)
    {
        string insertSql = "INSERT INTO Kastralgemeinden (Postleitzahl, KG_Nr, Name, Land) " +
                           "VALUES (@Postleitzahl, @KG_Nr, @Name, @Land)";
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(insertSql, conn))
            {
                cmd.Parameters.AddWithValue("@Postleitzahl", kastralgemeinde.Postleitzahl);
                cmd.Parameters.AddWithValue("@KG_Nr", kastralgemeinde.KG_Nr);
                cmd.Parameters.AddWithValue("@Name", kastralgemeinde.Name);
                cmd.Parameters.AddWithValue("@Land", kastralgemeinde.Land);

                cmd.ExecuteNonQuery();
            }
        }
    }

    public void UpdateKastralgemeinde(Kastralgemeinde kastralgemeinde)
    {
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "UPDATE Kastralgemeinden SET Postleitzahl=@Postleitzahl, KG_Nr=@KG_Nr, Name=@Name, Land=@Land WHERE GemeindeID=@GemeindeID";
                BindKastralgemeindeParameters(cmd, kastralgemeinde);
                // Key appended after the shared binder; zero rows change when no community has
                // this id.
                cmd.Parameters.AddWithValue("@GemeindeID", kastralgemeinde.GemeindeID);
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Does not call IsKatastralgemeindeReferenced itself; while parcels still hold this id, the
    /// foreign key check makes the delete throw.
    /// </summary>
    public void DeleteKastralgemeinde(int gemeindeId)
    {
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "DELETE FROM Kastralgemeinden WHERE GemeindeID=@GemeindeID";
                cmd.Parameters.AddWithValue("@GemeindeID", gemeindeId);
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Does the same as GetDataTable with a fixed query: the adapter reads all rows into the table
    /// before the connection is disposed, so the returned table stays usable.
    /// </summary>
    public DataTable GetKastralgemeinden()
    {
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand("SELECT * FROM Kastralgemeinden", conn))
            using (var adapter = new SQLiteDataAdapter(cmd))
            {
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                return dt;
            }
        }
    }

    // Hilfsmethode
    private void BindKastralgemeindeParameters(SQLiteCommand cmd, Kastralgemeinde kastralgemeinde)
    {
        cmd.Parameters.AddWithValue("@Postleitzahl", kastralgemeinde.Postleitzahl);
        cmd.Parameters.AddWithValue("@KG_Nr", kastralgemeinde.KG_Nr);
        cmd.Parameters.AddWithValue("@Name", kastralgemeinde.Name);
        cmd.Parameters.AddWithValue("@Land", kastralgemeinde.Land);
    }
    // Methode zum Überprüfen, ob eine Katastralgemeinde referenziert wird
    public bool IsKatastralgemeindeReferenced(int katastralgemeindeID)
    {
        // Counts parcels that hold the id in KastralgemeindeID; any count above zero means
        // deleting the community would leave those parcels without a match in the joined queries.
        string checkSql = "SELECT COUNT(*) FROM Feldstuecke WHERE KastralgemeindeID = @katastralgemeindeID";

        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(checkSql, conn))
            {
                cmd.Parameters.AddWithValue("@katastralgemeindeID", katastralgemeindeID);

                // Die Anzahl der Datensätze, die die Katasttralgemeinde verwenden
                int count = Convert.ToInt32(cmd.ExecuteScalar());

                // Wenn count größer als 0 ist, ist die Katastralgemeinde referenziert
                return count > 0;
            }
        }
    }

    /// <summary>
    /// The text argument is compared with the integer key GemeindeID. Because the column has
    /// integer affinity, SQLite converts a numeric string such as "12" to 12 before comparing, so
    /// it finds the row whose GemeindeID is 12; text that is not a number matches nothing and gives
    /// null.
    /// </summary>
    public Kastralgemeinde GetKatastralgemeindeByNummer(string kgNummer)
    {
        string selectSql = "SELECT * FROM Kastralgemeinden WHERE GemeindeID = @kgNummer";

        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(selectSql, conn))
            {
                cmd.Parameters.AddWithValue("@kgNummer", kgNummer);

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // GemeindeID is not copied into the object, only the four text columns;
                        // GetString throws if any of them is NULL in the stored row.
                        return new Kastralgemeinde
                        {
                            Name = reader.GetString(reader.GetOrdinal("Name")),
                            KG_Nr = reader.GetString(reader.GetOrdinal("KG_Nr")),
                            Postleitzahl = reader.GetString(reader.GetOrdinal("Postleitzahl")),
                            Land = reader.GetString(reader.GetOrdinal("Land"))
                        };
                    }
                }
            }
        }

        return null; // Keine Katastralgemeinde mit dieser Nummer gefunden
    }

    // Generalisierte GetDataTable-Methode
    private DataTable GetDataTable(string sqlQuery)
    {
        // Shared by the simple table readers. Fill reads the whole result before the using blocks
        // close the connection, so the table is detached and can be bound or exported afterwards.
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(sqlQuery, conn))
            using (var adapter = new SQLiteDataAdapter(cmd))
            {
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                return dt;
            }
        }
    }

    /// <summary>
    /// Plain code list of lessees. IstPaechter is stored as 1 or 0 by the bool binding in
    /// BindPersonParameters, so the filter on 1 matches true. GetString throws on a row whose
    /// Kuerzel is NULL, and duplicate codes are kept.
    /// </summary>
    public List<string> GetPächterKürzelTexte()
    {
        var kürzelListe = new List<string>();
        string sql = "SELECT Kuerzel FROM Personen WHERE IstPaechter = 1";

        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(sql, conn))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var kürzel = reader.GetString(0);
                    kürzelListe.Add(kürzel);
                }
            }
        }

        return kürzelListe;
    }

    /// <summary>
    /// Same as GetPächterKürzelTexte but filtered on the lessor flag; a person with both flags
    /// appears in both lists.
    /// </summary>
    public List<string> GetVerpächterKürzelTexte()
    {
        var kürzelListe = new List<string>();
        string sql = "SELECT Kuerzel FROM Personen WHERE IstVerpaechter = 1";

        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(sql, conn))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var kürzel = reader.GetString(0);
                    kürzelListe.Add(kürzel);
                }
            }
        }

        return kürzelListe;
    }
    /// <summary>
    /// Codes of all persons regardless of role, in the order SQLite returns them.
    /// </summary>
    public List<string> GetKürzelListe()
    {
        var kürzelListe = new List<string>();
        string sql = "SELECT Kuerzel FROM Personen";

        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(sql, conn))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var kürzel = reader.GetString(0);
                    kürzelListe.Add(kürzel);
                }
            }
        }

        return kürzelListe;
    }



    /// <summary>
    /// Community names only; GetGemeindeListe returns the same names paired with their ids.
    /// </summary>
    public List<string> GetGemeindeNamen()
    {
        var gemeindeListe = new List<string>();
        string sql = "SELECT Name FROM Kastralgemeinden";

        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(sql, conn))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var name = reader.GetString(0);
                    gemeindeListe.Add(name);
                }
            }
        }

        return gemeindeListe;
    }

    /// <summary>
    /// Returns 0 when no person has this code. AUTOINCREMENT ids start at 1, so 0 never names a
    /// real row and callers can test for it. With duplicate codes only the first row read is used.
    /// </summary>
    public int GetPersonIdByKuerzel(string kuerzel)
    {
        var personId = 0;
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand("SELECT PersonenID FROM Personen WHERE Kuerzel = @Kuerzel", conn))
            {
                cmd.Parameters.AddWithValue("@Kuerzel", kuerzel);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read()) personId = Convert.ToInt32(reader["PersonenID"]);
                }
            }
        }
        return personId;
    }

    /// <summary>
    /// Same lookup pattern by community name: 0 when nothing matches, otherwise the first matching
    /// GemeindeID.
    /// </summary>
    public int GetGemeindeIdByName(string name)
    {
        var gemeindeId = 0;
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand("SELECT GemeindeID FROM Kastralgemeinden WHERE Name = @Name", conn))
            {
                cmd.Parameters.AddWithValue("@Name", name);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read()) gemeindeId = Convert.ToInt32(reader["GemeindeID"]);
                }
            }
        }
        return gemeindeId;
    }


    /// <summary>
    /// Pairs each lessee id with its code so a selection can be stored as an id. Unlike the string
    /// variants, ToString turns a NULL code into an empty string instead of throwing.
    /// </summary>
    public List<ComboBoxItemData> GetPächterKürzelListe()
    {
        var kürzelListe = new List<ComboBoxItemData>();
        string sql = "SELECT PersonenID, Kuerzel FROM Personen WHERE IstPaechter = 1";
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(sql, conn))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    kürzelListe.Add(new ComboBoxItemData { Id = Convert.ToInt32(reader["PersonenID"]), Kuerzel = reader["Kuerzel"].ToString() });
                }
            }
        }
        return kürzelListe;
    }

    public List<ComboBoxItemData> GetVerpächterKürzelListe()
    {
        var kürzelListe = new List<ComboBoxItemData>();
        string sql = "SELECT PersonenID, Kuerzel FROM Personen WHERE IstVerpaechter = 1";
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(sql, conn))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    kürzelListe.Add(new ComboBoxItemData { Id = Convert.ToInt32(reader["PersonenID"]), Kuerzel = reader["Kuerzel"].ToString() });
                }
            }
        }
        return kürzelListe;
    }


    /// <summary>
    /// ComboBoxItemData is reused for communities, so its Kuerzel property carries the community
    /// Name here, and Id carries GemeindeID.
    /// </summary>
    public List<ComboBoxItemData> GetGemeindeListe()
    {
        var gemeindeListe = new List<ComboBoxItemData>();
        string sql = "SELECT GemeindeID, Name FROM Kastralgemeinden";
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(sql, conn))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    gemeindeListe.Add(new ComboBoxItemData { Id = Convert.ToInt32(reader["GemeindeID"]), Kuerzel = reader["Name"].ToString() });
                }
            }
        }
        return gemeindeListe;
    }

    /// <summary>
    /// Counts persons with exactly this code; true as soon as one exists, which lets a caller
    /// refuse a duplicate code before AddPerson or UpdatePerson.
    /// </summary>
    public async Task<bool> CheckKuerzelExists(string kuerzel)
    {
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            await conn.OpenAsync();
            using (var cmd = new SQLiteCommand("SELECT COUNT(*) FROM Personen WHERE Kuerzel = @Kuerzel", conn))
            {
                cmd.Parameters.AddWithValue("@Kuerzel", kuerzel);
                return Convert.ToInt32(await cmd.ExecuteScalarAsync()) > 0;
            }
        }
    }

    /// <summary>
    /// Changes only Pachtwert and leaves the other parcel columns as stored; an id with no row
    /// changes nothing and raises no error.
    /// </summary>
    public void UpdateFeldstueckPachtwert(int feldstueckId, double neuerPachtwert)
    {
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(conn))
            {
                // SQL-Update-Anweisung für den Pachtwert
                cmd.CommandText = "UPDATE Feldstuecke SET Pachtwert = @Pachtwert WHERE FeldstueckID = @FeldstueckID";

                // Parameter festlegen
                cmd.Parameters.AddWithValue("@Pachtwert", neuerPachtwert);
                cmd.Parameters.AddWithValue("@FeldstueckID", feldstueckId);

                // Ausführung
                cmd.ExecuteNonQuery();
            }
        }
    }
    /// <summary>
    /// The path is relative, so the Data folder is resolved against the process's current working
    /// directory. The folder name joins code and id, for example "AB_7" for code AB and id 7; an
    /// existing folder is left alone.
    /// </summary>
    private void CreatePersonFolder(string kuerzel, int id)
    {
        var dataPath = "Data";
        var folderName = $"{kuerzel}_{id}";
        var fullPath = System.IO.Path.Combine(dataPath, folderName);

        if (!System.IO.Directory.Exists(fullPath))
            System.IO.Directory.CreateDirectory(fullPath);
    }

    /// <summary>
    /// The local named connection hides the static field of the same name inside this method, so
    /// this query always runs on its own connection.
    /// </summary>
    public DataTable GetFeldstueckeMitPaechterVerpaechter(List<string> paechterKuerzelList, List<string> verpaechterKuerzelList)
    {
        using (var connection = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            connection.Open();

            // Basis-SQL-Abfrage mit Parametern
            var query = @"
            SELECT 
                f.FeldstueckID, 
                p.Kuerzel as Paechter, 
                v.Kuerzel as Verpaechter, 
                f.Flaeche, 
                f.Pachtwert as Pacht 
            FROM 
                Feldstuecke f
            INNER JOIN 
                Personen p ON f.PächterID = p.PersonenID
            INNER JOIN 
                Personen v ON f.VerpächterID = v.PersonenID
            WHERE 
                (@paechterKuerzel IS NULL OR instr(',' || @paechterKuerzel || ',', ',' || p.Kuerzel || ',') > 0)
                AND (@verpaechterKuerzel IS NULL OR instr(',' || @verpaechterKuerzel || ',', ',' || v.Kuerzel || ',') > 0)";

            // Each list is passed as one comma-joined string. Wrapping both it and the row's code
            // in commas makes instr match whole codes only: for codes AB and CD the string is
            // ",AB,CD,", which contains ",AB," but not ",A,", so a code that is a prefix of
            // another does not match. A NULL parameter makes its whole condition true.
            using (var command = new SQLiteCommand(query, connection))
            {
                // Setze die Parameter in der WHERE-Bedingung
                if (paechterKuerzelList == null || !paechterKuerzelList.Any())
                {
                    // A null or empty lessee list binds NULL, which switches the lessee filter off
                    // so rows from every lessee are returned.
                    command.Parameters.AddWithValue("@paechterKuerzel", DBNull.Value);
                }
                else
                {
                    // Codes that themselves contain a comma would be split by this joining and
                    // could not be matched.
                    command.Parameters.AddWithValue("@paechterKuerzel", string.Join(",", paechterKuerzelList));
                }

                if (verpaechterKuerzelList == null || !verpaechterKuerzelList.Any())
                {
                    // As for lessees: no lessor codes means no lessor filter, so passing two empty
                    // lists returns every parcel that has both persons.
                    command.Parameters.AddWithValue("@verpaechterKuerzel", DBNull.Value);
                }
                else
                {
                    command.Parameters.AddWithValue("@verpaechterKuerzel", string.Join(",", verpaechterKuerzelList));
                }

                using (var adapter = new SQLiteDataAdapter(command))
                {
                    var table = new DataTable();
                    adapter.Fill(table);
                    return table;
                }
            }
        }
    }
    /// <summary>
    /// Builds full Person objects for every lessee. Text columns read through ToString become empty
    /// strings when NULL, while Convert.ToInt32 throws on a NULL AnredeCode or ZahlartCode. The
    /// flags come back as 1 or 0 and Convert.ToBoolean turns them into bools.
    /// </summary>
    public List<Person> GetAllPaechter()
    {
        List<Person> paechter = new List<Person>();
        string sql = "SELECT * FROM Personen WHERE IstPaechter = 1";

        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(sql, conn))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    paechter.Add(new Person
                    {
                        PersonenID = Convert.ToInt32(reader["PersonenID"]),
                        AnredeCode = Convert.ToInt32(reader["AnredeCode"]),
                        Vorname = reader["Vorname"].ToString(),
                        Nachname = reader["Nachname"].ToString(),
                        Strasse = reader["Strasse"].ToString(),
                        Postleitzahl = reader["Postleitzahl"].ToString(),
                        Ort = reader["Ort"].ToString(),
                        Tel = reader["Tel"].ToString(),
                        EMail = reader["EMail"].ToString(),
                        IBAN = reader["IBAN"].ToString(),
                        BIC = reader["BIC"].ToString(),
                        Kuerzel = reader["Kuerzel"].ToString(),
                        ZahlartCode = Convert.ToInt32(reader["ZahlartCode"]),
                        IstPaechter = Convert.ToBoolean(reader["IstPaechter"]),
                        IstVerpaechter = Convert.ToBoolean(reader["IstVerpaechter"])
                    });
                }
            }
        }

        return paechter;
    }
    /// <summary>
    /// Same mapping as GetAllPaechter, filtered on the lessor flag.
    /// </summary>
    public List<Person> GetAllVerpaechter()
    {
        List<Person> verpaechter = new List<Person>();
        string sql = "SELECT * FROM Personen WHERE IstVerpaechter = 1";

        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(sql, conn))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    verpaechter.Add(new Person
                    {
                        PersonenID = Convert.ToInt32(reader["PersonenID"]),
                        AnredeCode = Convert.ToInt32(reader["AnredeCode"]),
                        Vorname = reader["Vorname"].ToString(),
                        Nachname = reader["Nachname"].ToString(),
                        Strasse = reader["Strasse"].ToString(),
                        Postleitzahl = reader["Postleitzahl"].ToString(),
                        Ort = reader["Ort"].ToString(),
                        Tel = reader["Tel"].ToString(),
                        EMail = reader["EMail"].ToString(),
                        IBAN = reader["IBAN"].ToString(),
                        BIC = reader["BIC"].ToString(),
                        Kuerzel = reader["Kuerzel"].ToString(),
                        ZahlartCode = Convert.ToInt32(reader["ZahlartCode"]),
                        IstPaechter = Convert.ToBoolean(reader["IstPaechter"]),
                        IstVerpaechter = Convert.ToBoolean(reader["IstVerpaechter"])
                    });
                }
            }
        }

        return verpaechter;
    }


    /// <summary>
    /// Returns only the parcels leased by exactly this lessee from exactly this lessor.
    /// </summary>
    public List<Feld> GetFelderForCombination(int paechterID, int verpaechterID)
    {
        List<Feld> felder = new List<Feld>();
        string selectSql = "SELECT * FROM Feldstuecke WHERE PächterID = @PaechterID AND VerpächterID = @VerpaechterID";

        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(selectSql, conn))
            {
                cmd.Parameters.AddWithValue("@PaechterID", paechterID);
                cmd.Parameters.AddWithValue("@VerpaechterID", verpaechterID);

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // KG receives the community id as text, not the community name; Flaeche
                        // and Pachtwert are converted to double and throw if NULL.
                        Feld feld = new Feld
                        {
                            GrundstueckNummer = reader["Grundstuecksnummer"].ToString(),
                            KG = reader["KastralgemeindeID"].ToString(),
                            Bezeichnung = reader["Bezeichnung"].ToString(),
                            FlaecheInHa = Convert.ToDouble(reader["Flaeche"]),
                            Betrag = Convert.ToDouble(reader["Pachtwert"])
                        };

                        felder.Add(feld);
                    }
                }
            }
        }

        return felder;
    }

    /// <summary>
    /// Returns null when no person has this code; with duplicate codes the first row read wins. The
    /// field mapping matches GetAllPaechter.
    /// </summary>
    public Person GetPersonByKuerzel(string kuerzel)
    {
        Person person = null;
        string selectSql = "SELECT * FROM Personen WHERE Kuerzel = @Kuerzel";

        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(selectSql, conn))
            {
                cmd.Parameters.AddWithValue("@Kuerzel", kuerzel);

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        person = new Person
                        {
                            PersonenID = Convert.ToInt32(reader["PersonenID"]),
                            AnredeCode = Convert.ToInt32(reader["AnredeCode"]),
                            Vorname = reader["Vorname"].ToString(),
                            Nachname = reader["Nachname"].ToString(),
                            Strasse = reader["Strasse"].ToString(),
                            Postleitzahl = reader["Postleitzahl"].ToString(),
                            Ort = reader["Ort"].ToString(),
                            Tel = reader["Tel"].ToString(),
                            EMail = reader["EMail"].ToString(),
                            IBAN = reader["IBAN"].ToString(),
                            BIC = reader["BIC"].ToString(),
                            Kuerzel = reader["Kuerzel"].ToString(),
                            ZahlartCode = Convert.ToInt32(reader["ZahlartCode"]),
                            IstPaechter = Convert.ToBoolean(reader["IstPaechter"]),
                            IstVerpaechter = Convert.ToBoolean(reader["IstVerpaechter"])
                        };
                    }
                }
            }
        }

        return person;
    }
    /// <summary>
    /// Returns a person only when the id exists and the lessee flag is set; a lessor-only id gives
    /// null just like an unknown id.
    /// </summary>
    public Person GetPaechterById(int id)
    {
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand("SELECT * FROM Personen WHERE PersonenID = @id AND IstPaechter = 1", conn))
            {
                cmd.Parameters.AddWithValue("@id", id);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // Only IndexOutOfRangeException, the error GetOrdinal raises for a missing
                        // column, is caught and shown in a message box before returning null. A
                        // NULL value makes the typed getters throw a different exception, which is
                        // not caught here.
                        try
                        {
                            return new Person
                            {
                                PersonenID = reader.GetInt32(reader.GetOrdinal("PersonenID")),
                                AnredeCode = reader.GetInt32(reader.GetOrdinal("AnredeCode")),
                                Vorname = reader.GetString(reader.GetOrdinal("Vorname")),
                                Nachname = reader.GetString(reader.GetOrdinal("Nachname")),
                                Strasse = reader.GetString(reader.GetOrdinal("Strasse")),
                                Postleitzahl = reader.GetString(reader.GetOrdinal("Postleitzahl")),
                                Ort = reader.GetString(reader.GetOrdinal("Ort")),
                                Tel = reader.GetString(reader.GetOrdinal("Tel")),
                                EMail = reader.GetString(reader.GetOrdinal("EMail")),
                                IBAN = reader.GetString(reader.GetOrdinal("IBAN")),
                                BIC = reader.GetString(reader.GetOrdinal("BIC")),
                                Kuerzel = reader.GetString(reader.GetOrdinal("Kuerzel")),
                                ZahlartCode = reader.GetInt32(reader.GetOrdinal("ZahlartCode")),
                                IstPaechter = reader.GetBoolean(reader.GetOrdinal("IstPaechter")),
                                IstVerpaechter = reader.GetBoolean(reader.GetOrdinal("IstVerpaechter"))
                            };
                        }
                        catch (IndexOutOfRangeException ex)
                        {
                            MessageBox.Show("Fehler beim Laden der Daten: " + ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                            return null;
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Fills only PersonenID, Vorname and Nachname; all other properties of the returned Person
    /// keep their defaults, so the object must not be passed to UpdatePerson.
    /// </summary>
    public Person GetPersonById(int id)
    {
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand("SELECT * FROM Personen WHERE PersonenID = @id", conn))
            {
                cmd.Parameters.AddWithValue("@id", id);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return new Person
                        {
                            PersonenID = Convert.ToInt32(reader["PersonenID"]),
                            Vorname = reader["Vorname"].ToString(),
                            Nachname = reader["Nachname"].ToString(),
                        };
                    }
                }
            }
        }
        return null;
    }
    /// <summary>
    /// One entry per lessor of the given lessee, with area and rent summed over all parcels between
    /// the two. For example, two parcels of 1.5 and 2.0 in area with rents 300 and 450 from the
    /// same lessor give one entry with Flaeche 3.5 and Pachtbetrag 750. A lessee with no parcels
    /// gives an empty list.
    /// </summary>
    public List<VerpächterInfo> GetVerpaechterForPaechter(int paechterId)
    {
        var verpaechterList = new List<VerpächterInfo>();

        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(@"
            SELECT v.PersonenID, v.AnredeCode, v.Vorname, v.Nachname, v.Strasse, v.Postleitzahl, v.Ort, v.Kuerzel,
                   SUM(f.Flaeche) as TotalFlaeche, SUM(f.Pachtwert) as TotalPachtwert
            FROM Feldstuecke f
            JOIN Personen p ON f.PächterID = p.PersonenID
            JOIN Personen v ON f.VerpächterID = v.PersonenID
            WHERE p.PersonenID = @paechterId
            GROUP BY v.PersonenID, v.AnredeCode, v.Vorname, v.Nachname, v.Strasse, v.Postleitzahl, v.Ort, v.Kuerzel", conn))
            {
                cmd.Parameters.AddWithValue("@paechterId", paechterId);

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int anredeCode = reader.GetInt32(reader.GetOrdinal("AnredeCode"));
                        // The salutation text comes from the WPF application resources, so this
                        // needs a running Application with those keys.
                        string anredeText = GetAnredeText(anredeCode);

                        // Name and Adresse are each two lines joined with a newline: salutation
                        // above first and last name, street above postcode and place. An unknown
                        // salutation code leaves the first line empty, and a NULL in any of these
                        // text columns makes GetString throw.
                        verpaechterList.Add(new VerpächterInfo
                        {
                            PersonenID = reader.GetInt32(reader.GetOrdinal("PersonenID")),
                            Name = $"{anredeText}\n{reader.GetString(reader.GetOrdinal("Vorname"))} {reader.GetString(reader.GetOrdinal("Nachname"))}",
                            Adresse = $"{reader.GetString(reader.GetOrdinal("Strasse"))}\n{reader.GetString(reader.GetOrdinal("Postleitzahl"))} {reader.GetString(reader.GetOrdinal("Ort"))}",
                            Flaeche = reader.GetDouble(reader.GetOrdinal("TotalFlaeche")),
                            Pachtbetrag = reader.GetDouble(reader.GetOrdinal("TotalPachtwert"))
                        });
                    }
                }
            }
        }

        return verpaechterList;
    }
    /// <summary>
    /// Maps salutation codes 1 to 4 to resource strings looked up under the keys shown.
    /// </summary>
    private string GetAnredeText(int anredeCode)
    {
        switch (anredeCode)
        {
            case 1:
                return Application.Current.Resources["Herr"].ToString();
            case 2:
                return Application.Current.Resources["Frau"].ToString();
            case 3:
                return Application.Current.Resources["Familie"].ToString();
            case 4:
                return Application.Current.Resources["Firma"].ToString();
            default:
                // Codes outside 1 to 4, including 0, give an empty salutation rather than an
                // error.
                return "";
        }
    }


    /// <summary>
    /// Filters only by lessor and returns parcels from every lessee of that lessor.
    /// </summary>
    public List<Feldstueck> GetFelderForVerpaechter(int verpaechterId)
    {
        List<Feldstueck> felder = new List<Feldstueck>();
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            using (var cmd = new SQLiteCommand(@"SELECT * FROM Feldstuecke WHERE VerpächterID = @verpaechterId", conn))
            {
                cmd.Parameters.AddWithValue("@verpaechterId", verpaechterId);

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Columns are read by position, so this depends on SELECT * returning the
                        // columns in the order of the CREATE TABLE statement, FeldstueckID at 0
                        // through Tauschpartner at 10; reordering the table breaks it. Beginn and
                        // Ende are parsed from the stored date text, and GetString throws if
                        // Bezeichnung, Grundstuecksnummer or Tauschpartner is NULL.
                        felder.Add(new Feldstueck
                        {
                            FeldstueckID = reader.GetInt32(0),
                            PächterID = reader.GetInt32(1),
                            VerpächterID = reader.GetInt32(2),
                            Bezeichnung = reader.GetString(3),
                            Grundstuecksnummer = reader.GetString(4),
                            KastralgemeindeID = reader.GetInt32(5),
                            Flaeche = reader.GetDouble(6),
                            Beginn = reader.GetDateTime(7),
                            Ende = reader.IsDBNull(8) ? null : reader.GetDateTime(8),
                            Pachtwert = reader.GetDouble(9),
                            Tauschpartner = reader.GetString(10),
                        });
                    }
                }
            }
        }

        return felder;
    }

    public System.Data.DataTable GetFelderForPerson(string personKuerzel)
    {
        using (var conn = new SQLiteConnection($"Data Source={dbPath};Version=3;"))
        {
            conn.Open();
            // The OR join returns every parcel where the person with this code is lessee or
            // lessor. A parcel where the same person holds both roles still appears once, because
            // a single person row meets the condition; only if several persons share the code can
            // a parcel appear more than once.
            using (var cmd = new SQLiteCommand(@"
            SELECT f.*
            FROM Feldstuecke f
            JOIN Personen p ON f.PächterID = p.PersonenID OR f.VerpächterID = p.PersonenID
            WHERE p.Kuerzel = @personKuerzel", conn))
            {
                cmd.Parameters.AddWithValue("@personKuerzel", personKuerzel);

                using (var adapter = new SQLiteDataAdapter(cmd))
                {
                    DataTable result = new DataTable();
                    adapter.Fill(result);
                    return result;
                }
            }
        }
    }

}
