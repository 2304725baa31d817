/*
 * Checks the fault-code lookups per ECU. For each ECU, FindDtcPage gives a page name, and the
 * queries then use the AppState.SelectedEcuId left behind by that call. The constructor builds the
 * sample database in a fresh temporary folder, opens AppState's shared connection and attaches one
 * command to it. Each test then sets CommandText and parameters on that command and closes every
 * reader before running the next query. Dispose closes the connection and clears the pools before
 * deleting the folder. For an ECU that has no fault-code page, FindDtcPage gives null and leaves
 * the selected id unchanged.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Xunit;

/// <summary>
/// The fault-code pages as DTC_Generic joins them: the page and key of the chosen ECU, then the
/// page's own load queries on the sample database.
/// </summary>
public class DtcTests : IDisposable
{
    /// <summary>
    /// The prefix differs from DatabaseTests' folders, but each instance still gets its own
    /// GUID-named folder.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "teldetro-dtc-" + Guid.NewGuid().ToString("N"));

    public DtcTests()
    {
        AppState.SelectedDatabasePath = Path.Combine(folder, "TELDETRO.db");
        AppState.DatabaseScriptPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TELDETRO.sql");
        AppState.JournalPath = Path.Combine(folder, "journal.log");
        AppState.ErrorReportPath = Path.Combine(folder, "rapport.log");
        // Because this assertion sits in the constructor, a failed database build fails every test
        // in the class.
        Assert.Equal(0, AppState.SelectDatabase());
        AppState.DbConnection = new SQLiteConnection("Data Source=" + AppState.SelectedDatabasePath);
        AppState.DbConnection.Open();
        // The command starts without text. Each query sets CommandText before executing.
        AppState.DbCommand = new SQLiteCommand(AppState.DbConnection);
    }

    public void Dispose()
    {
        AppState.DbConnection.Close();
        SQLiteConnection.ClearAllPools();
        try { Directory.Delete(folder, true); } catch { }
    }

    /// <summary>
    /// Reads a string column, found by name, from the row the shared reader is on.
    /// </summary>
    string Read(string column)
    {
        return AppState.DbReader.GetString(AppState.DbReader.GetOrdinal(column));
    }

    [Fact]
    public void EngineEcu_LoadsItsAddressingAndTheFaultReadWhoseAnswerTheParserTakes()
    {
        // dtc_Ecu.Page_Loaded, with the key DTC_Generic sets for the engine ECU of the model.
        Assert.Equal("dtc_Ecu", AppState.FindDtcPage("VP37"));
        // The rowid comes from the ECU id that FindDtcPage selected for VP37.
        AppState.DbCommand.CommandText = "SELECT * FROM ees_ecus WHERE rowid = @ecu";
        AppState.DbCommand.Parameters.Clear();
        AppState.DbCommand.Parameters.AddWithValue("@ecu", AppState.SelectedEcuId);
        // This reader is not in a using block, so it is closed explicitly before the command is
        // reused.
        AppState.DbReader = AppState.DbCommand.ExecuteReader();
        Assert.True(AppState.DbReader.Read());
        Assert.Equal("7E0", Read("protocole"));
        // This id_ecu value is then used as the PROTOCOLID key into protocols.
        int idEcu = AppState.DbReader.GetInt32(AppState.DbReader.GetOrdinal("id_ecu"));
        AppState.DbReader.Close();
        AppState.DbCommand.Parameters.Clear();
        AppState.DbCommand.CommandText = "SELECT * FROM protocols WHERE PROTOCOLID = @protocol";
        AppState.DbCommand.Parameters.AddWithValue("@protocol", idEcu);
        AppState.DbReader = AppState.DbCommand.ExecuteReader();
        Assert.True(AppState.DbReader.Read());
        // ParseFaultCodes takes a reply only when it starts with "8A".
        Assert.StartsWith("8A", Read("RESPONSE_READ_FAULT_HS"));
        // The read and clear commands must differ, or clearing would only read the faults again.
        Assert.NotEqual(Read("COMMAND_READ_FAULT_HS"), Read("COMMAND_CLEAR_FAULT_HS"));
        AppState.DbReader.Close();
    }

    [Fact]
    public void AbsEcu_ReadsTheScanAndClearsWithTheDeleteRequest()
    {
        Assert.Equal("dtc_Abs", AppState.FindDtcPage("ABS81"));
        // The bracketed names are quoted identifiers. Id_log_UDS links the ECU row to its UDS_log
        // row.
        AppState.DbCommand.CommandText = "SELECT * FROM [UDS_ECU] WHERE [Id] = @Id";
        AppState.DbCommand.Parameters.Clear();
        AppState.DbCommand.Parameters.AddWithValue("@Id", AppState.SelectedEcuId);
        AppState.DbReader = AppState.DbCommand.ExecuteReader();
        Assert.True(AppState.DbReader.Read());
        int log = AppState.DbReader.GetInt32(AppState.DbReader.GetOrdinal("Id_log_UDS"));
        AppState.DbReader.Close();
        AppState.DbCommand.CommandText = "SELECT * FROM [UDS_log] WHERE [Id] = @Id";
        AppState.DbCommand.Parameters.Clear();
        AppState.DbCommand.Parameters.AddWithValue("@Id", log);
        AppState.DbReader = AppState.DbCommand.ExecuteReader();
        Assert.True(AppState.DbReader.Read());
        // Only the prefixes of the sample's scan and delete requests are checked.
        Assert.StartsWith("18", Read("Scan_dtc_req_UDS_log"));
        Assert.StartsWith("14", Read("Delete_dtc_req_UDS_log"));
        // Analyse_DTC refuses a reply starting with "7F": the scan answer must not.
        Assert.NotEqual("7F", Read("Scan_dtc_rep_UDS_log").Substring(0, 2));
        AppState.DbReader.Close();
    }

    [Fact]
    public void AirbagBsiAndPowerSteering_FindTheirRowsWithTheGivenQueries()
    {
        Assert.Equal("dtc_Airbag", AppState.FindDtcPage("AIRBAG10"));
        // The id is concatenated into the SQL text, with no parameter.
        AppState.DbCommand.CommandText = "SELECT * FROM DB_OBD" + " WHERE ID = " + AppState.SelectedEcuId.ToString();
        AppState.DbReader = AppState.DbCommand.ExecuteReader();
        Assert.True(AppState.DbReader.Read());
        // ID_ECU links the DB_OBD row to its row in DB_ECU.
        int ecu = AppState.DbReader.GetInt32(AppState.DbReader.GetOrdinal("ID_ECU"));
        AppState.DbReader.Close();
        AppState.DbCommand.CommandText = "SELECT * FROM DB_ECU " + "WHERE ID = " + ecu.ToString();
        AppState.DbReader = AppState.DbCommand.ExecuteReader();
        Assert.True(AppState.DbReader.Read());
        Assert.Equal("58", Read("LEGGI_MEMORIA_OK"));
        AppState.DbReader.Close();

        // The BSI of the model opens BSI_menu, whose control opens dtc_Bsi.
        Assert.Equal("BSI_menu", AppState.FindDtcPage("BSI2010"));
        // FindDtcPage also accepts a page name. BSI_menu leads to dtc_Bsi, and the queries below
        // use the id left by this second call.
        Assert.Equal("dtc_Bsi", AppState.FindDtcPage("BSI_menu"));
        // The sql_command text ends so that appending the id completes a runnable query.
        AppState.DbCommand.CommandText = TELDETRO.sql_command.reqsql_dtc_read_description_from_ecu_table + AppState.SelectedEcuId.ToString();
        AppState.DbReader = AppState.DbCommand.ExecuteReader();
        Assert.True(AppState.DbReader.Read());
        // This column's value is the group id used to look up the commands.
        int group = AppState.DbReader.GetInt32(AppState.DbReader.GetOrdinal("evcs_cp00_cq_get_evcs_id"));
        AppState.DbReader.Close();
        AppState.DbCommand.CommandText = TELDETRO.sql_command.reqsql_dtc_read_cmd_from_cmd_table + group.ToString();
        AppState.DbReader = AppState.DbCommand.ExecuteReader();
        Assert.True(AppState.DbReader.Read());
        // format_dtc_read_ok wants the fault read's answer to start with "7F".
        Assert.Equal("7F", Read("ex_c800_read_sid"));
        Assert.NotEqual(Read("ex_c800_clear"), Read("ex_c902_stop"));
        AppState.DbReader.Close();

        Assert.Equal("dtc_dirassist", AppState.FindDtcPage("DAE2010"));
        // This checks that FindDtcPage set the id to the row of DAE2010 itself.
        AppState.DbCommand.CommandText = "SELECT ECU FROM Equipement_Auto_DataVoiture WHERE ID = " + AppState.SelectedEcuId.ToString();
        AppState.DbReader = AppState.DbCommand.ExecuteReader();
        Assert.True(AppState.DbReader.Read());
        Assert.Equal("DAE2010", Read("ECU"));
        AppState.DbReader.Close();
        // The same id selects the ECU's row in Description_Software.
        AppState.DbCommand.CommandText = "SELECT REVISION_CODE,ASSEMBLY_CODE,CIT_INDEX,HW_REF_APPLI_A,HW_REF_APPLI_B,HW_REF_APPLI_C,HW_REF_APPLI_D,INTERNAL_FREESCALE_TAGNAME,VW_TYPE,KCA_TAGNAME,INJECTOR_TYPE,NBR_CYLINDER,REPROG_SUPPORT FROM Description_Software WHERE ID =" + AppState.SelectedEcuId.ToString();
        AppState.DbReader = AppState.DbCommand.ExecuteReader();
        Assert.True(AppState.DbReader.Read());
        Assert.Equal("58", Read("INJECTOR_TYPE"));
        AppState.DbReader.Close();
    }

    [Fact]
    public void AnEcuWithoutFaultCodePage_GivesNoPage()
    {
        // The id is preset to 7 so the test can see whether a lookup without a page changes it.
        AppState.SelectedEcuId = 7;
        Assert.Null(AppState.FindDtcPage("VP38"));
        Assert.Equal(7, AppState.SelectedEcuId);
    }
}
