using System;
using System.Collections.Generic;
using System.Data.SQLite;
using EcuCommunication;

/// <summary>
/// Couche diagnostic de AppState : calculateurs détectés, calculateur choisi pour la lecture des
/// défauts et échanges des pages de défauts (dtc_Ecu, dtc_Abs, dtc_Airbag, dtc_Bsi, dtc_dirassist).
/// </summary>
public static partial class AppState
{
    #region Calculateurs
    /// <summary>
    /// Vrai quand DetectionECU a trouvé au moins un calculateur qui répond : le menu ouvre alors la
    /// liste des calculateurs, les tests et les actions sans refaire la détection.
    /// </summary>
    public static bool EcusDetected;

    /// <summary>
    /// Clé du calculateur choisi (DTC_Generic) dans la table que lit sa page de défauts :
    /// ees_ecus.rowid (dtc_Ecu), UDS_ECU.Id (dtc_Abs), DB_OBD.ID (dtc_Airbag), evcs_ecu.ECU_ID
    /// (dtc_Bsi), Equipement_Auto_DataVoiture.ID (dtc_dirassist).
    /// </summary>
    public static int SelectedEcuId;

    /// <summary>
    /// Page de défauts (DTC_Page.Page) du calculateur nommé ecuName, ou null quand la base n'en
    /// donne pas; SelectedEcuId prend sa clé.
    /// </summary>
    public static string FindDtcPage(string ecuName)
    {
        using (SQLiteCommand command = new SQLiteCommand("SELECT Page, Ecu_Id FROM DTC_Page WHERE ECU_Name = @name", DbConnection))
        {
            command.Parameters.AddWithValue("@name", ecuName);
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (!reader.Read())
                    return null;
                SelectedEcuId = reader.GetInt32(1);
                return reader.GetString(0);
            }
        }
    }

    /// <summary>
    /// Véhicule et équipements du calculateur choisi dans Menu_Select_ECU (valeurs de ses get_*).
    /// </summary>
    public static string carpCarName, carpCarRef;
    public static object idEquipementsVariante, idEquipementsVersion, idEquipementsBSI, idEquipementsOption, listeIDPerfCode;
    #endregion

    #region Étapes
    /// <summary>
    /// États nommés des étapes (BSI_menu remet StepPasFixe et LaunchMaintenance à faux).
    /// </summary>
    public static Dictionary<string, bool> Status = new Dictionary<string, bool>();

    public static void SetStatus(string name, bool value)
    {
        Status[name] = value;
    }
    #endregion

    #region Échanges
    /// <summary>
    /// Ouvre l'interface et adresse les requêtes suivantes au calculateur : en-tête d'émission
    /// (ATSH) puis identifiant des réponses acceptées (ATCRA); la réponse de l'adaptateur à chacune
    /// est lue et journalisée. Un adaptateur série répond d'abord sans écho (ATE0), comme
    /// ReadByInterface lit ses réponses; MPM COM et BTM y donnent aussi l'identifiant et l'octet de
    /// contrôle de chaque trame (ATH1).
    /// </summary>
    public static void InitDiagMode(string header, string receive)
    {
        Reply answer;
        OpenInterface();
        if (SelectedInterface != Interface.USBCAN_2A && SelectedInterface != Interface.GODIAG_J2534)
        {
            bool headers = SelectedInterface == Interface.MPM_COM_Usb || SelectedInterface == Interface.BTM_Bluetooth;
            foreach (string setup in headers ? new[] { "ATE0", "ATH1" } : new[] { "ATE0" })
            {
                // La réponse de l'adaptateur lui-même (son écho, puis OK) est une ligne, pas une trame.
                ResetInterface();
                SendCommand(setup);
                Device.ReadResponse(out answer, ShortTimeoutMs);
                AppendLog(setup + " : " + answer.text, true);
            }
        }
        ResetInterface();
        SendCommand("ATSH" + header);
        ReadResponseFrame(out answer, ShortTimeoutMs);
        AppendLog("ATSH" + header + " : " + answer.text, true);
        ResetInterface();
        SendCommand("ATCRA" + receive);
        ReadResponseFrame(out answer, ShortTimeoutMs);
        AppendLog("ATCRA" + receive + " : " + answer.text, true);
    }

    /// <summary>
    /// Réponse à la dernière requête, attendue ShortTimeoutMs; detail l'écrit aussi au rapport.
    /// Sans réponse, text garde le texte reçu (souvent vide).
    /// </summary>
    public static Reply ReadResponse(bool detail)
    {
        Reply response;
        ReadResponseFrame(out response, ShortTimeoutMs);
        if (detail)
            AppendLog(response.text, true);
        return response;
    }
    #endregion
}
