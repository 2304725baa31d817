/*
 * Tests how AppState creates, opens and reports on the SQLite database, and how it writes its two
 * log files. xUnit builds a new instance for each test, so every test gets its own GUID-named
 * temporary folder. The constructor points AppState's static paths into that folder, and Dispose
 * removes it. The tests require SelectDatabase to return 0 when it builds the database from the
 * script, 1 for a file that is not a database, and 3 when the script is absent or fails. In the
 * last two cases no database file may remain. The last test runs the vehicle-selection queries
 * through AppState's shared connection, command and reader in turn.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Xunit;

public class DatabaseTests : IDisposable
{
    /// <summary>
    /// The folder is not created here. The first test expects SelectDatabase to produce the
    /// database file even though nothing has made the folder beforehand.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "teldetro-" + Guid.NewGuid().ToString("N"));

    public DatabaseTests()
    {
        // These AppState paths are static. Setting them here sends every file AppState touches
        // during the test into this test's folder.
        AppState.SelectedDatabasePath = Path.Combine(folder, "TELDETRO.db");
        // The script is read from the test binaries' output directory, so TELDETRO.sql must be
        // copied there.
        AppState.DatabaseScriptPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TELDETRO.sql");
        AppState.JournalPath = Path.Combine(folder, "journal.log");
        AppState.ErrorReportPath = Path.Combine(folder, "rapport.log");
    }

    public void Dispose()
    {
        // Pooled SQLite connections can keep the database file open. Clearing the pools first lets
        // the delete succeed, and any error from the delete is ignored.
        SQLiteConnection.ClearAllPools();
        try { Directory.Delete(folder, true); } catch { }
    }

    [Fact]
    public void SelectDatabase_MakesTheMissingDatabaseFromTheScript()
    {
        Assert.Equal(0, AppState.SelectDatabase());
        Assert.True(File.Exists(AppState.SelectedDatabasePath));
        // Page_Accueil's connection string: LocTran_Fulldiag_Data_Source + path + LocTran_Fulldiag_DB_Name.
        using (var connection = new SQLiteConnection("Data Source=" + AppState.SelectedDatabasePath + ";FailIfMissing=True"))
        {
            connection.Open();
            // SQLite returns COUNT as a 64-bit integer, so the expected value is the boxed long
            // 4L; a plain 4 would not compare equal.
            using (var command = new SQLiteCommand("SELECT COUNT(DISTINCT Promo_ID) FROM DetailPromo", connection))
                Assert.Equal(4L, command.ExecuteScalar());
        }
        // A second call, now that the file exists, must also give 0.
        Assert.Equal(0, AppState.SelectDatabase());
    }

    [Fact]
    public void SelectDatabase_GivesOneForAFileThatIsNotADatabase()
    {
        Directory.CreateDirectory(folder);
        // The file exists but holds text instead of a SQLite header, so opening it as a database
        // throws.
        File.WriteAllText(AppState.SelectedDatabasePath, "pas une base de données, mais un texte assez long pour occuper une page entière");
        Assert.Equal(1, AppState.SelectDatabase());
        // Besides returning 1, SelectDatabase must write the exception's type name into the error
        // report.
        Assert.Contains("SQLiteException", File.ReadAllText(AppState.ErrorReportPath));
    }

    [Fact]
    public void SelectDatabase_GivesThreeAndLeavesNoFileWhenTheScriptIsMissing()
    {
        // This script path points into a folder that does not exist, so the script cannot be read.
        AppState.DatabaseScriptPath = Path.Combine(folder, "absent.sql");
        Assert.Equal(3, AppState.SelectDatabase());
        Assert.False(File.Exists(AppState.SelectedDatabasePath));
    }

    [Fact]
    public void SelectDatabase_GivesThreeAndLeavesNoFileWhenTheScriptFails()
    {
        Directory.CreateDirectory(folder);
        AppState.DatabaseScriptPath = Path.Combine(folder, "faux.sql");
        // The first statement succeeds, but the second inserts into a table B that was never
        // created. The run therefore fails part-way, and the partly built file must not be left
        // behind.
        File.WriteAllText(AppState.DatabaseScriptPath, "CREATE TABLE A (x INTEGER); INSERT INTO B VALUES (1);");
        Assert.Equal(3, AppState.SelectDatabase());
        Assert.False(File.Exists(AppState.SelectedDatabasePath));
    }

    [Fact]
    public void AppendLog_WritesStepsToTheLogAndDetailsToTheReport()
    {
        // The flag picks the file: false writes to the journal and true writes to the error
        // report.
        AppState.AppendLog("étape", false);
        AppState.AppendLog("trame 7E8 03 7F 19 11", true);
        // Only the end of each line is checked, so whatever AppendLog writes before the space is
        // free.
        Assert.EndsWith(" étape" + Environment.NewLine, File.ReadAllText(AppState.JournalPath));
        Assert.EndsWith(" trame 7E8 03 7F 19 11" + Environment.NewLine, File.ReadAllText(AppState.ErrorReportPath));
    }

    /// <summary>
    /// The queries of Selection_Vehicule and Selection_Vehicle_Step2 (as the pages send them,
    /// on AppState's one connection) against the sample database, for the WX3.
    /// </summary>
    [Fact]
    public void SampleDatabase_AnswersTheVehicleSelectionQueries()
    {
        Assert.Equal(0, AppState.SelectDatabase());
        // FailIfMissing makes Open throw instead of silently creating an empty database at the
        // path.
        AppState.DbConnection = new SQLiteConnection("Data Source=" + AppState.SelectedDatabasePath + ";FailIfMissing=True");
        AppState.DbConnection.Open();
        AppState.DbCommand = new SQLiteCommand("SELECT * FROM DetailPromo WHERE Promo_ID = 4 AND Validite_Vehicule_F2 = 1 ORDER BY ModeleVehicule", AppState.DbConnection);
        var models = new List<string>();
        // Each reader is disposed before DbCommand is reused, so only one reader is ever open on
        // the shared connection.
        using (AppState.DbReader = AppState.DbCommand.ExecuteReader())
            while (AppState.DbReader.Read())
                if (AppState.DbReader.GetBoolean(AppState.DbReader.GetOrdinal("Affichage_Pro")))
                    models.Add(AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("ModeleVehicule")));
        Assert.Equal(new[] { "WX3", "WX5" }, models);

        AppState.DbCommand.CommandText = "SELECT * FROM DetailPromo WHERE Promo_ID = 4 AND ModeleVehicule = @modele LIMIT 1";
        AppState.DbCommand.Parameters.AddWithValue("@modele", "WX3");
        using (AppState.DbReader = AppState.DbCommand.ExecuteReader())
        {
            Assert.True(AppState.DbReader.Read());
            Assert.Equal(18900, AppState.DbReader.GetInt32(AppState.DbReader.GetOrdinal("PrixHT")));
            Assert.Equal("Diesel", AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("Carburant")));
        }
        // Clearing removes @modele, so the following queries start with an empty parameter list.
        AppState.DbCommand.Parameters.Clear();

        // Here "optimize" is a table alias. SchemaOnly returns only column metadata and reads no
        // rows, so the positions come from the table's column order.
        AppState.DbCommand.CommandText = "SELECT * FROM ECUID optimize WHERE WELRATIXLevel LIKE '%D%'";
        var positions = new List<string>();
        using (AppState.DbReader = AppState.DbCommand.ExecuteReader(CommandBehavior.SchemaOnly))
            foreach (DataRow row in AppState.DbReader.GetSchemaTable().Rows)
                if (row["ColumnName"].ToString().Contains("Level"))
                    positions.Add(row["ColumnName"].ToString());
        Assert.Equal(new[] { "WELRATIXLevel", "ECUEngineLevel", "ECUABSLevel", "ECUAirbagLevel", "ECUDirAssistLevel", "ECURadioLevel" }, positions);

        // The comparison is between two columns of the same row. In the sample, two rows match,
        // with protocol values 2 and 3.
        AppState.DbCommand.CommandText = "SELECT ProtocolValue FROM ECUProtocol WHERE ECUEngineLevel=ECUEngine";
        var protocols = new List<int>();
        using (AppState.DbReader = AppState.DbCommand.ExecuteReader())
            while (AppState.DbReader.Read()) protocols.Add(AppState.DbReader.GetInt16(0));
        Assert.Equal(new[] { 2, 3 }, protocols);

        AppState.DbCommand.CommandText = "SELECT * FROM VP37 WHERE ECUEngineLevel = 3;";
        using (AppState.DbReader = AppState.DbCommand.ExecuteReader())
        {
            Assert.True(AppState.DbReader.Read());
            // These helpers take only a column name and are called while the shared reader is on
            // the VP37 row.
            Assert.Equal(37, AppState.ReadIntField("VersVP37"));
            Assert.Equal("19 02 FF", AppState.ReadStringField("Faults"));
            // Menu_Tests enables a test of this ECU when its description file names the model.
            Assert.Contains("WX3", AppState.ReadStringField("FichierOdx"));
        }
        // Closing the connection releases the file before Dispose deletes the folder.
        AppState.DbConnection.Close();
    }
}
