/*
 * Runs the queries that the action, maintenance and functional-test pages issue against a sample
 * database in a fresh temp folder, and checks the columns those pages read from the rows. Rows are
 * enabled through AppState.Ecus, which the tests fill with controllers built by Detected. The last
 * test sends frames through AppState to the responder script on a pseudo-terminal and reads the
 * error report it writes. All state lives in static AppState fields, so the constructor sets the
 * paths and opens the connection, and Dispose clears the controllers, closes the connection and
 * deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Threading;
using EcuCommunication;
using TELDETRO;
using Xunit;

/// <summary>
/// Actions, maintenance reset and functional tests as their pages join them: the queries they run
/// on the sample database, the ECU checks that enable a row, and the frame exchange of an action.
/// </summary>
public class ActionsTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own folder, named with a GUID, to hold its database, journal and
    /// report.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "teldetro-actions-" + Guid.NewGuid().ToString("N"));

    public ActionsTests()
    {
        AppState.SelectedDatabasePath = Path.Combine(folder, "TELDETRO.db");
        AppState.DatabaseScriptPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TELDETRO.sql");
        AppState.JournalPath = Path.Combine(folder, "journal.log");
        AppState.ErrorReportPath = Path.Combine(folder, "rapport.log");
        // SelectDatabase must return 0 for the paths set above before a connection is opened on
        // the database file.
        Assert.Equal(0, AppState.SelectDatabase());
        AppState.DbConnection = new SQLiteConnection("Data Source=" + AppState.SelectedDatabasePath);
        AppState.DbConnection.Open();
        // Ecus is static; clearing it keeps controllers left by another test from enabling rows
        // here.
        AppState.Ecus.Clear();
    }

    public void Dispose()
    {
        AppState.Ecus.Clear();
        AppState.DbConnection.Close();
        // ClearAllPools lets go of pooled handles on the database file before the folder is
        // deleted; a failed delete is ignored.
        SQLiteConnection.ClearAllPools();
        try { Directory.Delete(folder, true); } catch { }
    }

    /// <summary>
    /// Builds a controller the way detection would leave it: its key column (an ECU position such
    /// as ECUEngineLevel), device name, protocol name and number, and connected flag.
    /// </summary>
    static EcuController Detected(string keyColumn, string name, string protocol, string protocolNumber, bool connected)
    {
        EcuController c = new EcuController();
        c.SetKeyColumn(keyColumn);
        c.SetDeviceName(name);
        c.SetProtocol(protocol);
        c.SetProtocolNumber(protocolNumber);
        c.SetIsConnected(connected);
        return c;
    }

    /// <summary>
    /// Replaces AppState.DbCommand and DbReader, as the pages do, binding at most one parameter;
    /// the caller must close the reader before the next Run.
    /// </summary>
    void Run(string sql, string parameter = null, object value = null)
    {
        AppState.DbCommand = new SQLiteCommand(sql, AppState.DbConnection);
        if (parameter != null)
            AppState.DbCommand.Parameters.AddWithValue(parameter, value);
        AppState.DbReader = AppState.DbCommand.ExecuteReader();
    }

    [Fact]
    public void Action_MenuRowOfAnEngineEcuLeadsToTheFramesOfItsTable()
    {
        // Menu_Actions.worker_DoWork, then button_Action_Click for the CAN name of the row.
        Run(Strings.LANG_MENU_ACTIONS_SQLLOADER);
        Assert.True(AppState.DbReader.Read());
        string calculateur = AppState.ReadStringField(Strings.LANG_CALCULATEUR_STR);
        string table = AppState.ReadStringField(Strings.LANG_TABLENAME_STR);
        string name = AppState.ReadStringField(Strings.LANG_ACTIONNAME_CAN_STR);
        AppState.DbReader.Close();
        // For a VP37 at ECUEngineLevel, Get_ECU must give the Calculateur value of the first menu
        // row.
        ECU engine = new ECU { ECU_ECU_Position = "ECUEngineLevel", ECU_ECU_Name = "VP37" };
        Assert.Equal(calculateur, engine.Get_ECU());

        // The table name taken from the menu row is joined into the SQL text; only the action's
        // CAN name goes in as a parameter.
        Run(Strings.LANG_SELECT_STR + table + Strings.LANG_FROM_STR + table + Strings.LANG_WHERE_STR, "@titre", name);
        Assert.True(AppState.DbReader.Read());
        Assert.Equal("10 C0", AppState.ReadStringField(Strings.LANG_OPEN_STR));
        Assert.Equal("71 01 04 2A", AppState.ReadStringField(Strings.LANG_MESSAGE_ANSWER_STR));
        Assert.Equal(2, AppState.ReadIntField(Strings.LANG_MESSAGE_ANSWER_COUNT_STR));
        // The row also carries the hold-on flag, a delay of 1000 after the exchange, and a second
        // message stored as the text of LANG_NULL_STR rather than as SQL NULL.
        Assert.True(AppState.DbReader.GetBoolean(AppState.DbReader.GetOrdinal(Strings.LANG_ISHOLDON_STR)));
        Assert.Equal(1000, AppState.DbReader.GetInt16(AppState.DbReader.GetOrdinal(Strings.LANG_TEMPO_AFTER_STR)));
        Assert.Equal(Strings.LANG_NULL_STR, AppState.ReadStringField(Strings.LANG_MESSAGE2_STR));
        AppState.DbReader.Close();
    }

    [Fact]
    public void MaintenanceReset_TakesTheRequestsOfItsActionRowProtocol()
    {
        // Menu_Actions.worker_DoWork reads the rows, Entretien.Page_Loaded takes the
        // protocol of the row of ID 12000, then its worker runs the query.
        Run(Strings.LANG_MENU_ACTIONS_SQLLOADER);
        // Every row is scanned, and the last one with ID 12000 sets ProtocolNumber; if none
        // matches, the field keeps whatever value it already had.
        while (AppState.DbReader.Read())
            if (AppState.ReadIntField(Strings.LANG_ID_STR).ToString() == "12000")
                AppState.ProtocolNumber = AppState.ReadStringField(Strings.LANG_PROTOCOL_STR);
        AppState.DbReader.Close();
        // The protocol text is cast to NUMERIC to match the column. The SysNameISO and
        // SysNameWELRATIX rows also need baby_hawk_mode 0 or NULL, while other rows need only the
        // protocol, and a NULL pending_reason comes back as '--'.
        Run("SELECT * , ifnull(pending_reason , '--') as pending_reasonP FROM utils_sum_up_tmp WHERE ((Action_Name ='SysNameISO' OR Action_Name ='SysNameWELRATIX') AND Protocol = CAST(@protocol AS NUMERIC) AND (baby_hawk_mode =0 OR baby_hawk_mode is NULL)) OR ((Action_Name <>'SysNameISO' AND Action_Name <>'SysNameWELRATIX') AND Protocol = CAST(@protocol AS NUMERIC))", "@protocol", AppState.ProtocolNumber);
        List<string> requests = new List<string>();
        List<bool> forced = new List<bool>();
        while (AppState.DbReader.Read())
        {
            requests.Add(AppState.ReadStringField("Calculateur") + " -> " + AppState.ReadStringField("Action_Name_Can"));
            forced.Add(AppState.ReadBoolField("Action_Force"));
            Assert.Equal("--", AppState.ReadStringField("pending_reasonP"));
        }
        AppState.DbReader.Close();
        // Two requests match, in table order, and only the second one is forced.
        Assert.Equal(new[] { "22 80 00 -> 0", "31 01 FF 00 -> 71 01 FF 00" }, requests);
        Assert.Equal(new[] { false, true }, forced);
    }

    [Fact]
    public void FunctionalTest_MenuRowLeadsToTheOnOffAndTesterPresentFramesOfItsTable()
    {
        // Menu_Tests.worker_DoWork, then button_Test_Click for a CAN ECU.
        Run("SELECT Id,Designation,ECU,CarbType,Table_Name,CAN,Uds,Kwp FROM SELECT_TEST");
        Assert.True(AppState.DbReader.Read());
        string ecu = AppState.ReadStringField("ECU");
        string table = AppState.ReadStringField("Table_Name");
        string can = AppState.ReadStringField("CAN");
        AppState.DbReader.Close();
        // A connected CAN controller at WELRATIXLevel is enough for a BSI2010 to list the test's
        // ECU and to read as not UDS.
        AppState.Ecus.Add(Detected("WELRATIXLevel", "752", "CAN", "1", true));
        ECU bsi = new ECU { ECU_ECU_Position = "WELRATIXLevel", ECU_ECU_Name = "BSI2010" };
        Assert.Contains(ecu, bsi.getEcuNames());
        Assert.False(bsi.Is_Uds());
        // Test_Generic.Page_Loaded finds the controller by its key column.
        Assert.NotNull(AppState.Ecus.Find(c => c.GetKeyColumn().Contains(ecu)));

        Run("SELECT * FROM " + table + " WHERE " + table + ".titre = @titre;", "@titre", can);
        Assert.True(AppState.DbReader.Read());
        Assert.Equal("30 A1 03 01", AppState.ReadStringField("Message_ON"));
        Assert.Equal("30 A1 00", AppState.ReadStringField("Message_OFF"));
        Assert.Equal("3E 00", AppState.ReadStringField("Tester_present"));
        // The optional columns are NULL here: GetString throws and the page takes its markers.
        Assert.ThrowsAny<Exception>(() => AppState.DbReader.GetString(AppState.DbReader.GetOrdinal("HoldOn_Message")));
        AppState.DbReader.Close();
    }

    [Fact]
    public void EcuOfAnAction_IsStartedOnlyWhenDetectionFoundItsPositionAnswering()
    {
        ECU engine = new ECU { ECU_ECU_Position = "ECUEngineLevel", ECU_ECU_Name = "VP37" };
        // Traced: with no controller the ECU is not started; with one at its position that is not
        // connected, still false; once it is connected, true.
        Assert.False(engine.Get_Started());
        EcuController c = Detected("ECUEngineLevel", "7E0", "UDS", "3", false);
        AppState.Ecus.Add(c);
        Assert.False(engine.Get_Started());
        c.SetIsConnected(true);
        Assert.True(engine.Get_Started());
        // UDS: the Uds column of the action or test is used.
        Assert.True(engine.Is_Uds());
    }

    [Fact]
    public void FuelOfTheVehicle_OpensOnlyTheActionsAndTestsOfThatFuel()
    {
        // FuelAlias sets both lists at once: Diesel enables only the diesel string, Sans Plomb
        // only the petrol string, and Electrique enables none, so no row opens.
        AppState.Vehicle.FuelAlias = "Diesel";
        Assert.Equal(new[] { Strings.LANG_DIESEL_STR }, AppState.Fuel.enabled_fuels);
        Assert.Equal("Diesel", AppState.Fuel.car_type);
        AppState.Vehicle.FuelAlias = "Sans Plomb";
        Assert.Equal(new[] { Strings.LANG_ESSENCE_STR }, AppState.Fuel.enabled_fuels);
        Assert.Contains("Petrol", AppState.Fuel.car_type);
        AppState.Vehicle.FuelAlias = "Electrique";
        Assert.Empty(AppState.Fuel.enabled_fuels);
    }

    [Fact]
    public void ActionExchange_StopsAtTheMatchingAnswerAndGivesUpAfterItsAttemptsOnARefusal()
    {
        // The link sits inside the test folder, so the folder is created first and the link is
        // removed along with it.
        string link = Path.Combine(folder, "ttySTN");
        Directory.CreateDirectory(folder);
        string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        Process adapter = Process.Start(new ProcessStartInfo("python3", Path.Combine(root, "stubs/stn_responder.py") + " " + link) { UseShellExecute = false });
        try
        {
            // Waits at most 100 × 50 ms = 5 seconds for the script to create its link; no settling
            // delay follows, unlike Monitor.StartAdapter.
            for (int i = 0; i < 100 && !File.Exists(link); i++)
                Thread.Sleep(50);
            AppState.SelectedInterface = Interface.STN_Usb_16_bits;
            AppState.AdapterPort = link;
            // Addresses the exchanges to 7E0, with an empty reply address, before anything is
            // sent.
            AppState.InitDiagMode("7E0", string.Empty);
            Reply answer;
            // The engine's address on the stand-in answers service 01 with "41 0D xx" and refuses
            // any other with "7F <service> 11".
            Assert.True(AppState.SendAndExpect("01 0D", "0D", 3, 1, 1000u, out answer), File.ReadAllText(AppState.ErrorReportPath));
            Assert.StartsWith("41 0D", answer.text);
            // "10 C0" with "50 C0" expected and 2 attempts: the engine's address refuses it every
            // time, so both attempts are logged and the call returns false.
            Assert.False(AppState.SendAndExpect("10 C0", "50 C0", 2, 1, 1000u, out answer));
            string report = File.ReadAllText(AppState.ErrorReportPath);
            // The report numbers each attempt: the answered request stops after attempt 1, and the
            // refused one ends at attempt 2 and never reaches 3.
            Assert.Contains("Envoi nbr d'essais : 1 : 01 0D", report);
            Assert.DoesNotContain("Envoi nbr d'essais : 2 : 01 0D", report);
            Assert.Contains("Envoi nbr d'essais : 2 : 10 C0", report);
            Assert.DoesNotContain("Envoi nbr d'essais : 3 : 10 C0", report);
        }
        finally
        {
            // Device is static, so it is closed here before the script is killed, even when an
            // assertion has failed.
            AppState.Device.Close();
            adapter.Kill();
        }
    }
}
