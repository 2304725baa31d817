/*
 * Holds the constant texts that Menu_Actions builds its SQL, availability messages and dialogs
 * from. The action list comes from one fixed SELECT whose column names are repeated below as
 * separate constants. A second query is assembled around a table name joined in as text. The
 * remaining strings are action, fuel and ECU names matched exactly, icon paths added to a folder,
 * and message fragments glued around names.
 */
namespace TELDETRO
{
    /// <summary>
    /// Textes, noms de colonnes et fragments SQL de Menu_Actions. Tous sont const : une partie sert
    /// d'étiquettes case. Les LANG_ECU_* d'icône sont les positions de calculateur (colonne "...Level"
    /// sans "Level", ECU.Get_ECU()); LANG_ECU_PLUG_IN/OUT sont des noms de calculateur
    /// (ECU.Get_ECU_Name()). Les ..._DIALOG_TITLE et LANG_PERFORMING_ACTIONS_1 sont les images de
    /// DialogCable (son premier argument), les ..._FOOTER ses titres.
    /// </summary>
    public static class Strings
    {
        #region Requêtes et colonnes
        /// <summary>
        /// The column constants just below repeat this select list one by one, so renaming a column
        /// means changing both the query and its constant.
        /// </summary>
        public const string LANG_MENU_ACTIONS_SQLLOADER = "SELECT ID, Designation, Calculateur, Carburant, Table_Name, Action_Name_Can, Action_Name_Uds, Action_Name_Kwp, Protocol FROM SELECT_ACTION";
        public const string LANG_ID_STR = "ID";
        public const string LANG_DESIGNATION_STR = "Designation";
        public const string LANG_CALCULATEUR_STR = "Calculateur";
        public const string LANG_CARBURANT_STR = "Carburant";
        public const string LANG_TABLENAME_STR = "Table_Name";
        public const string LANG_ACTIONNAME_CAN_STR = "Action_Name_Can";
        public const string LANG_ACTIONNAME_UDS_STR = "Action_Name_Uds";
        public const string LANG_ACTIONNAME_KWP_STR = "Action_Name_Kwp";
        public const string LANG_PROTOCOL_STR = "Protocol";
        /// <summary>
        /// Marque "pas de commande" dans les colonnes d'action, et nom provisoire d'une ligne.
        /// </summary>
        public const string LANG_NULL_STR = "NULL";
        /// <summary>
        /// Same value as LANG_NULL_STR, so a provisional row name and a "no command" mark compare
        /// equal.
        /// </summary>
        public const string LANG_ACTIONNAME_STR = LANG_NULL_STR;

        // SELECT <table>.* FROM <table> WHERE titre = @titre
        public const string LANG_SELECT_STR = "SELECT ";
        public const string LANG_FROM_STR = ".* FROM ";
        public const string LANG_WHERE_STR = " WHERE titre = @titre";
        /// <summary>
        /// Field names kept as they stand; most come in pairs whose second name adds _answer or
        /// _after.
        /// </summary>
        public const string LANG_OPEN_STR = "Open";
        public const string LANG_OPEN_ANSWER_STR = "Open_answer";
        public const string LANG_CLOSE_STR = "Close";
        public const string LANG_CLOSE_ANSWER_STR = "Close_answer";
        public const string LANG_TESTER_PRESENT_STR = "Tester_present";
        public const string LANG_TESTER_PRESENT_ANSWER_STR = "Tester_present_answer";
        public const string LANG_MESSAGE_STR = "Message";
        public const string LANG_MESSAGE_ANSWER_STR = "Message_answer";
        public const string LANG_MESSAGE_ANSWER_COUNT_STR = "Message_answer_count";
        public const string LANG_MESSAGE2_STR = "Message2";
        public const string LANG_MESSAGE2_ANSWER_STR = "Message2_answer";
        public const string LANG_CONSIGNE_STR = "Consigne";
        public const string LANG_CONSIGNE_AFTER_STR = "Consigne_after";
        public const string LANG_INIT_SESSION_STR = "Init_session";
        public const string LANG_INIT_SESSION_ANSWER_STR = "Init_session_answer";
        public const string LANG_ISHOLDON_STR = "HoldOn_Message_IsActive";
        public const string LANG_HOLDONMESSAGE_STR = "HoldOn_Message";
        public const string LANG_HOLDONMESSAGE_ANSWER_STR = "HoldOn_Message_answer";
        public const string LANG_TEMPO_STR = "Tempo";
        public const string LANG_TEMPO_AFTER_STR = "Tempo_after";
        public const string LANG_WAIT_HOLD_ON_MS_STR = "Wait_hold_on_ms";
        #endregion

        #region Noms d'actions, carburants et calculateurs (case)
        /// <summary>
        /// A C# switch on strings compares ordinally, so each of these must equal the stored value
        /// character for character, case included: "Diesel" does not match "DIESEL".
        /// </summary>
        public const string LANG_RESET_STR = "RESET";
        public const string LANG_INJECTOR = "INJECTOR_CODING";
        public const string LANG_INJECTOR_NEW = "INJECTOR_CODING_NEW";
        public const string LANG_INJECTOR_CONTI_15 = "INJECTOR_CODING_CONTI15";
        public const string LANG_INJECTOR_CONTI_21 = "INJECTOR_CODING_CONTI21";
        public const string LANG_INJECTOR_SIEMENS = "INJECTOR_CODING_SIEMENS";
        public const string LANG_AUTORADIO = "RADIO_CODING";
        public const string LANG_DIESEL_STR = "Diesel";
        public const string LANG_ESSENCE_STR = "Essence";
        /// <summary>
        /// These are position names compared with a level column name once "Level" is removed; for
        /// example, a column "ECUEngineLevel" maps to LANG_ECU_INJ.
        /// </summary>
        public const string LANG_ECU_BSI = "WELRATIX";
        public const string LANG_ECU_INJ = "ECUEngine";
        public const string LANG_ECU_AUTORADIO = "ECURadio";
        public const string LANG_ECU_MMI = "ECUMMI";
        public const string LANG_ECU_CMB = "ECUCombine";
        public const string LANG_ECU_BASE = "ECUABS";
        public const string LANG_ECU_POINT_INF_DROIT = "ECUAirbag";
        /// <summary>
        /// Same text as Global.BsiDeviceName, but a separate constant: changing one leaves the
        /// other as it is.
        /// </summary>
        public const string LANG_ECU_PLUG_IN = "BSI2010";
        public const string LANG_ECU_PLUG_OUT = "AIRBAG10";
        public const string LANG_ECU_NOT_CONNECTED = "(non connecté)";
        public const string LANG_FAP_STR = "FAP";
        #endregion

        #region Icônes (ajoutées au dossier courant)
        /// <summary>
        /// Each path begins with a backslash so it can be added straight to a folder with no
        /// trailing separator: &lt;folder&gt; + this gives &lt;folder&gt;\Images\action_bsi.png. A
        /// folder that already ends in a backslash would give a doubled one.
        /// </summary>
        public const string LANG_BSIPNG = "\\Images\\action_bsi.png";
        public const string LANG_INJPNG = "\\Images\\action_inj.png";
        public const string LANG_AUTORADIOPNG = "\\Images\\action_autoradio.png";
        public const string LANG_MMIPNG = "\\Images\\action_mmi.png";
        public const string LANG_CMBPNG = "\\Images\\action_cmb.png";
        public const string LANG_BASEPNG = "\\Images\\action_base.png";
        public const string LANG_POINT_INF_DROIT_PNG = "\\Images\\action_airbag.png";
        public const string LANG_EVAF_MISSING_PNG = "\\Images\\unknown.png";
        #endregion

        #region Disponibilité des actions (raisons et journal)
        /// <summary>
        /// Leading and trailing spaces belong to the values, so pieces join directly around a name:
        /// "Calculateur " + "BSI2010" + " absent du véhicule" gives "Calculateur BSI2010 absent du
        /// véhicule".
        /// </summary>
        public const string LANG_ADD_PENDING_ACTION = "Action ";
        public const string LANG_LOAD_PENDING_ACTION = "Erreur de chargement des actions";
        public const string LANG_PENDING_ACTIONS_1 = "Calculateur ";
        public const string LANG_PENDING_ACTIONS_2 = " absent du véhicule";
        /// <summary>
        /// Pieces starting with a space continue a sentence begun elsewhere, for example an action
        /// name followed by " en attente : calculateur " and then the ECU name.
        /// </summary>
        public const string LANG_PENDING_ACTIONS_3 = " en attente : calculateur ";
        public const string LANG_PENDING_ACTIONS_4 = " détecté mais ne répond pas";
        public const string LANG_PENDING_ACTIONS_5 = " muet";
        public const string LANG_PENDING_ACTIONS_6 = " marqué non connecté";
        public const string LANG_PENDING_ACTIONS_7 = " non connecté";
        public const string LANG_CALCULATEUR_STR_4_3 = " sans commande UDS pour cette action";
        public const string LANG_CALCULATEUR_STR_7_3 = " sans commande CAN pour cette action";
        public const string LANG_PENDING_ACTIONS_11 = " sans commande UDS";
        public const string LANG_PENDING_ACTIONS_12 = " sans commande CAN";
        /// <summary>
        /// The bracketed suffixes name protocol and fuel, as in " disponible sur le calculateur " +
        /// a name + " (UDS, diesel)".
        /// </summary>
        public const string LANG_PENDING_ACTIONS_13 = " disponible sur le calculateur ";
        public const string LANG_PENDING_ACTIONS_8_1 = " (CAN, diesel)";
        public const string LANG_PENDING_ACTIONS_8_4 = " (CAN, essence)";
        public const string LANG_PENDING_ACTIONS_8_5 = " (CAN)";
        public const string LANG_PENDING_ACTIONS_9_1 = " (UDS, diesel)";
        public const string LANG_PENDING_ACTIONS_9_4 = " (UDS, essence)";
        public const string LANG_PENDING_ACTIONS_9_5 = " (UDS)";
        public const string LANG_PENDING_ACTIONS_9_2 = "Action réservée aux véhicules diesel";
        public const string LANG_PENDING_ACTIONS_9_3 = "Action réservée aux véhicules essence";
        public const string LANG_PENDING_ACTIONS_10 = " en attente : véhicule non diesel";
        public const string LANG_PENDING_ACTIONS_10_2 = " en attente : véhicule non essence";
        #endregion

        #region Page
        public const string LANG_ACTION_SELECTED = "Action sélectionnée : ";
        /// <summary>
        /// These are opening and closing halves: "Action indisponible (" + a reason + ")." .
        /// </summary>
        public const string LANG_ACTION_NOT_AVAIL = "Action indisponible (";
        public const string LANG_ACTION_NOT_AVAIL_2 = ").";
        public const string LANG_CHECKBOX_20 = " : en attente, ";
        public const string LANG_ERROR_SELECTED_ACTION = "Aucune action sélectionnée";
        public const string LANG_EVAF_PENDING_STR_DIALOG_TITLE = "Action en attente";
        public const string LANG_EVAF_PENDING_STR_DIALOG_BODY = "Le calculateur ne répond pas. Lancer l'action quand même ?";
        public const string LANG_PLUG_BSI_STR_DIALOG_TITLE = "pack://siteoforigin:,,,/Ressources/cable_plug.png";
        public const string LANG_PLUGOUT_STR_DIALOG_TITLE = "pack://siteoforigin:,,,/Ressources/cable_unplug.png";
        public const string LANG_PLUG_BSI_STR_DIALOG_BODY = "Branchez le câble de diagnostic puis cliquez sur OK.";
        public const string LANG_PLUG_BSI_STR_DIALOG_BODY2 = "Débranchez le câble de diagnostic puis cliquez sur OK.";
        public const string LANG_PLUG_STR_DIALOG_FOOTER = "Câble de diagnostic";
        public const string LANG_PLUG_CONNECTED = "Câble branché";
        public const string LANG_PLUG_STOPPED = "Câble débranché";
        public const string LANG_PERFORMING_ACTIONS_1 = "pack://siteoforigin:,,,/Ressources/fap.png";
        public const string LANG_PERFORMING_ACTIONS_2 = "Moteur tournant au ralenti, frein à main serré : l'action peut durer plusieurs minutes.";
        public const string LANG_PERFORMING_ACTIONS_3 = "Consignes FAP affichées";
        public const string LANG_FAP_STR_DIALOG_FOOTER = "Action FAP";
        #endregion
    }
}
