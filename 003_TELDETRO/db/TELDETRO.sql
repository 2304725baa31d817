-- TELDETRO database: the schema implied by the program's SQL and sample data.
-- AppState.SelectDatabase() runs this script to make the database file when it is missing.
-- Booleans are 0/1.

-- Selection_Vehicule: the vehicles of each program (Promo_ID 4 Full, 5 eSolutions,
-- 6 Green Living, 7 Business); Carburant is the fuel, which names the level table of Step2.
CREATE TABLE DetailPromo (
    Promo_ID INTEGER NOT NULL,
    ModeleVehicule TEXT NOT NULL,
    Validite_Vehicule_F2 BOOLEAN NOT NULL DEFAULT 0,
    Validite_Vehicule_F2S BOOLEAN NOT NULL DEFAULT 0,
    Validite_Vehicule_F2GL BOOLEAN NOT NULL DEFAULT 0,
    Validite_Vehicule_F2B BOOLEAN NOT NULL DEFAULT 0,
    Affichage_Pro BOOLEAN NOT NULL DEFAULT 1,
    Photo TEXT NOT NULL,
    PrixHT INTEGER NOT NULL,
    PrixPostIt TEXT,
    Carburant TEXT NOT NULL
);
INSERT INTO DetailPromo VALUES (4, 'WX3', 1, 0, 0, 0, 1, 'wx3.png', 18900, 'Offre Full', 'Diesel');
INSERT INTO DetailPromo VALUES (4, 'WX5', 1, 0, 0, 0, 1, 'wx5.png', 32500, NULL, 'Electrique');
INSERT INTO DetailPromo VALUES (5, 'WX3', 0, 1, 0, 0, 1, 'wx3.png', 18400, 'Offre eSolutions', 'Diesel');
INSERT INTO DetailPromo VALUES (5, 'WX5', 0, 1, 0, 0, 1, 'wx5.png', 31900, NULL, 'Electrique');
INSERT INTO DetailPromo VALUES (6, 'WX5', 0, 0, 1, 0, 1, 'wx5.png', 30900, 'Offre Green Living', 'Electrique');
INSERT INTO DetailPromo VALUES (7, 'WX3', 0, 0, 0, 1, 1, 'wx3.png', 17900, NULL, 'Diesel');
INSERT INTO DetailPromo VALUES (7, 'WX5', 0, 0, 0, 1, 0, 'wx5.png', 29900, NULL, 'Electrique');

-- Selection_Vehicle_Step2: years (AnneeFin 0 = still built) and versions of each model.
CREATE TABLE Model (
    ShortDescrModel TEXT NOT NULL,
    FuelCode TEXT NOT NULL,
    AnneeDebut INTEGER NOT NULL,
    AnneeFin INTEGER NOT NULL
);
INSERT INTO Model VALUES ('WX3', 'D', 2012, 2019);
INSERT INTO Model VALUES ('WX5', 'E', 2020, 0);

CREATE TABLE Version (
    ShortDescrModel TEXT NOT NULL,
    MarketGroup TEXT NOT NULL,
    ShortDescrVarVersion TEXT NOT NULL
);
INSERT INTO Version VALUES ('WX3', 'WELRATIX', '1.6 HDi 92');
INSERT INTO Version VALUES ('WX3', 'WELRATIX', '1.6 HDi 115');
INSERT INTO Version VALUES ('WX3', 'WELRATIX Sport', '1.6 HDi 115 Sport');
INSERT INTO Version VALUES ('WX5', 'WELRATIX', 'e-WX5 136');
INSERT INTO Version VALUES ('WX5', 'DS', 'e-WX5 DS 156');

-- Each column whose name holds "Level" is one ECU position; only the columns are read.
CREATE TABLE ECUID (
    WELRATIXLevel TEXT NOT NULL,
    ECUEngineLevel INTEGER NOT NULL,
    ECUABSLevel INTEGER NOT NULL,
    ECUAirbagLevel INTEGER NOT NULL,
    ECUDirAssistLevel INTEGER NOT NULL,
    ECURadioLevel INTEGER NOT NULL
);
INSERT INTO ECUID VALUES ('DEX', 1, 1, 1, 1, 1);

-- The protocols of a position are the ProtocolValue of the rows where <Pos>Level = <Pos>.
CREATE TABLE ECUProtocol (
    ProtocolValue INTEGER NOT NULL,
    WELRATIXLevel INTEGER NOT NULL, WELRATIX INTEGER NOT NULL,
    ECUEngineLevel INTEGER NOT NULL, ECUEngine INTEGER NOT NULL,
    ECUABSLevel INTEGER NOT NULL, ECUABS INTEGER NOT NULL,
    ECUAirbagLevel INTEGER NOT NULL, ECUAirbag INTEGER NOT NULL,
    ECUDirAssistLevel INTEGER NOT NULL, ECUDirAssist INTEGER NOT NULL,
    ECURadioLevel INTEGER NOT NULL, ECURadio INTEGER NOT NULL
);
INSERT INTO ECUProtocol VALUES (1, 1, 1, 0, 1, 1, 1, 0, 1, 1, 1, 1, 1);
INSERT INTO ECUProtocol VALUES (2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 1);
INSERT INTO ECUProtocol VALUES (3, 0, 1, 1, 1, 0, 1, 1, 1, 0, 1, 0, 1);

-- The ECU fitted at each position (<Pos>Level = 1) and the name of its own table.
CREATE TABLE ECU (
    ECUAddress TEXT NOT NULL,
    CP_ECU_Name TEXT NOT NULL,
    WELRATIXLevel INTEGER NOT NULL DEFAULT 0,
    ECUEngineLevel INTEGER NOT NULL DEFAULT 0,
    ECUABSLevel INTEGER NOT NULL DEFAULT 0,
    ECUAirbagLevel INTEGER NOT NULL DEFAULT 0,
    ECUDirAssistLevel INTEGER NOT NULL DEFAULT 0,
    ECURadioLevel INTEGER NOT NULL DEFAULT 0
);
INSERT INTO ECU VALUES ('752', 'BSI2010', 1, 0, 0, 0, 0, 0);
INSERT INTO ECU VALUES ('7E0', 'VP37', 0, 1, 0, 0, 0, 0);
INSERT INTO ECU VALUES ('6AD', 'ABS81', 0, 0, 1, 0, 0, 0);
INSERT INTO ECU VALUES ('772', 'AIRBAG10', 0, 0, 0, 1, 0, 0);
INSERT INTO ECU VALUES ('762', 'DAE2010', 0, 0, 0, 0, 1, 0);
INSERT INTO ECU VALUES ('7A0', 'RD45', 0, 0, 0, 0, 0, 1);

-- Fuel tables (named after DetailPromo.Carburant): the protocol level of each position for each
-- model, 0 when the model has no ECU there.
CREATE TABLE Diesel (
    ShortDescrModel TEXT NOT NULL,
    WELRATIXLevel INTEGER NOT NULL,
    ECUEngineLevel INTEGER NOT NULL,
    ECUABSLevel INTEGER NOT NULL,
    ECUAirbagLevel INTEGER NOT NULL,
    ECUDirAssistLevel INTEGER NOT NULL,
    ECURadioLevel INTEGER NOT NULL
);
INSERT INTO Diesel VALUES ('WX3', 2, 3, 2, 3, 1, 1);

CREATE TABLE Electrique (
    ShortDescrModel TEXT NOT NULL,
    WELRATIXLevel INTEGER NOT NULL,
    ECUEngineLevel INTEGER NOT NULL,
    ECUABSLevel INTEGER NOT NULL,
    ECUAirbagLevel INTEGER NOT NULL,
    ECUDirAssistLevel INTEGER NOT NULL,
    ECURadioLevel INTEGER NOT NULL
);
INSERT INTO Electrique VALUES ('WX5', 2, 0, 1, 2, 0, 1);

-- One table per ECU (ECU.CP_ECU_Name): its identification per protocol level, and its description
-- file, whose name holds the models it serves (Menu_Tests).
CREATE TABLE BSI2010 (
    WELRATIXLevel INTEGER NOT NULL,
    VersIPCAN INTEGER, VersIPCCAN INTEGER, VersVP37SDir INTEGER, VersMUX INTEGER,
    TypeIDM INTEGER, TypeIDP INTEGER, TypeIDF INTEGER,
    VendorIDM INTEGER, VendorIDP INTEGER, VendorIDF INTEGER,
    Identification TEXT, Faults TEXT, Parameters TEXT, FichierOdx TEXT
);
INSERT INTO BSI2010 VALUES (2, 4, 2, 0, 7, 16, 17, 18, 1, 1, 1, '21 80', '17 FF 00', '21 A0', 'KWP_CAN_BSI2010_WX3_WX5');

CREATE TABLE VP37 (
    ECUEngineLevel INTEGER NOT NULL,
    VersIPCAN INTEGER, VersIPCCAN INTEGER, VersVP37SDir INTEGER, VersMUX INTEGER,
    TypeIDM INTEGER, TypeIDP INTEGER, TypeIDF INTEGER,
    VendorIDM INTEGER, VendorIDP INTEGER, VendorIDF INTEGER,
    VersVP37 INTEGER, TypeVP37 INTEGER,
    Identification TEXT, Faults TEXT, Parameters TEXT, FichierOdx TEXT
);
INSERT INTO VP37 VALUES (3, 3, 1, 5, 0, 32, 33, 34, 2, 2, 2, 37, 1, '22 F1 90', '19 02 FF', '22 F4 0D', 'UDS_CAN_VP37_WX3');

CREATE TABLE ABS81 (
    ECUABSLevel INTEGER NOT NULL,
    VersIPCAN INTEGER, VersIPCCAN INTEGER, VersVP37SDir INTEGER, VersMUX INTEGER,
    TypeIDM INTEGER, TypeIDP INTEGER, TypeIDF INTEGER,
    VendorIDM INTEGER, VendorIDP INTEGER, VendorIDF INTEGER,
    Identification TEXT, Faults TEXT, Parameters TEXT, FichierOdx TEXT
);
INSERT INTO ABS81 VALUES (1, 1, 0, 0, 2, 48, 49, 50, 3, 3, 3, '21 80', '17 FF 00', '21 C0', 'KWP_CAN_ABS81_WX3_WX5');
INSERT INTO ABS81 VALUES (2, 2, 1, 0, 2, 48, 49, 50, 3, 3, 3, '21 80', '17 FF 00', '21 C0', 'KWP_CAN_ABS81_WX3_WX5');

CREATE TABLE AIRBAG10 (
    ECUAirbagLevel INTEGER NOT NULL,
    VersIPCAN INTEGER, VersIPCCAN INTEGER, VersVP37SDir INTEGER, VersMUX INTEGER,
    TypeIDM INTEGER, TypeIDP INTEGER, TypeIDF INTEGER,
    VendorIDM INTEGER, VendorIDP INTEGER, VendorIDF INTEGER,
    Identification TEXT, Faults TEXT, Parameters TEXT, FichierOdx TEXT
);
INSERT INTO AIRBAG10 VALUES (2, 2, 1, 0, 3, 64, 65, 66, 4, 4, 4, '22 F1 80', '19 02 09', '22 D4 00', 'UDS_CAN_AIRBAG10_WX3_WX5');
INSERT INTO AIRBAG10 VALUES (3, 3, 1, 0, 3, 64, 65, 66, 4, 4, 4, '22 F1 80', '19 02 09', '22 D4 00', 'UDS_CAN_AIRBAG10_WX3_WX5');

CREATE TABLE DAE2010 (
    ECUDirAssistLevel INTEGER NOT NULL,
    VersIPCAN INTEGER, VersIPCCAN INTEGER, VersVP37SDir INTEGER, VersMUX INTEGER,
    TypeIDM INTEGER, TypeIDP INTEGER, TypeIDF INTEGER,
    VendorIDM INTEGER, VendorIDP INTEGER, VendorIDF INTEGER,
    Identification TEXT, Faults TEXT, Parameters TEXT, FichierOdx TEXT
);
INSERT INTO DAE2010 VALUES (1, 1, 0, 2, 0, 80, 81, 82, 5, 5, 5, '21 80', '18 00 FF 00', '21 D0', 'KWP_CAN_DAE2010_WX3');

CREATE TABLE RD45 (
    ECURadioLevel INTEGER NOT NULL,
    VersIPCAN INTEGER, VersIPCCAN INTEGER, VersVP37SDir INTEGER, VersMUX INTEGER,
    TypeIDM INTEGER, TypeIDP INTEGER, TypeIDF INTEGER,
    VendorIDM INTEGER, VendorIDP INTEGER, VendorIDF INTEGER,
    Identification TEXT, Faults TEXT, Parameters TEXT, FichierOdx TEXT
);
INSERT INTO RD45 VALUES (1, 1, 0, 0, 0, 96, 97, 98, 6, 6, 6, '21 80', '18 00 FF 00', '21 E0', 'KWP_CAN_RD45_WX3_WX5');

-- issue 6
-- DTC_Generic: the fault-code page of each ECU (ECU.CP_ECU_Name) and the key of its row in the
-- tables of that page; the BSI opens BSI_menu, whose control ('BSI_menu') opens dtc_Bsi.
CREATE TABLE DTC_Page (
    ECU_Name TEXT NOT NULL,
    Page TEXT NOT NULL,
    Ecu_Id INTEGER NOT NULL
);
INSERT INTO DTC_Page VALUES ('VP37', 'dtc_Ecu', 1);
INSERT INTO DTC_Page VALUES ('ABS81', 'dtc_Abs', 1);
INSERT INTO DTC_Page VALUES ('AIRBAG10', 'dtc_Airbag', 1);
INSERT INTO DTC_Page VALUES ('BSI2010', 'BSI_menu', 1);
INSERT INTO DTC_Page VALUES ('BSI_menu', 'dtc_Bsi', 1);
INSERT INTO DTC_Page VALUES ('DAE2010', 'dtc_dirassist', 1);

-- dtc_Ecu (engine): addressing of the ECU (rowid = Ecu_Id) and its requests and expected answers.
-- Answers are the request's service + 0x40; the fault read answers "8A <count> <3 bytes per code>".
CREATE TABLE ees_ecus (
    protocole TEXT NOT NULL,
    id_reception TEXT NOT NULL,
    id_ecu INTEGER NOT NULL
);
INSERT INTO ees_ecus VALUES ('7E0', '7E8', 1);

CREATE TABLE protocols (
    PROTOCOLID INTEGER NOT NULL,
    DIAG_INITIALISATION TEXT NOT NULL, DIAG_INITIALISATION_NEGATIVE_RESPONSE TEXT NOT NULL,
    SECURITY_INITIALISATION TEXT NOT NULL, SECURITY_ACCESS TEXT NOT NULL, SECURITY_UNLOCKED TEXT NOT NULL,
    SECURITY_IDENTIFIER TEXT NOT NULL,
    REQUEST_SESSION_MODE_HS TEXT NOT NULL, RESPONSE_SESSION_MODE_HS TEXT NOT NULL,
    REQUEST_SESSION_MODE_NO_FAULT TEXT NOT NULL, RESPONSE_SESSION_MODE_NO_FAULT TEXT NOT NULL,
    NO_FAULT_RESPONSE TEXT NOT NULL, DIAG_PARAM_1 TEXT NOT NULL, DIAG_PARAM_2 TEXT NOT NULL,
    COMMAND_CLEAR_FAULT_HS TEXT NOT NULL, RESPONSE_CLEAR_FAULT_HS TEXT NOT NULL,
    COMMAND_STEP_2 TEXT NOT NULL, RESPONSE_STEP_2 TEXT NOT NULL,
    COMMAND_READ_FAULT_HS TEXT NOT NULL, RESPONSE_READ_FAULT_HS TEXT NOT NULL
);
INSERT INTO protocols VALUES (1, '81', '7F 81', '10 C0', '50 C0', '67 01', '27 01', '10 85', '50 85', '10 81', '50 81',
    '8A 00', '1A 80', '1A 91', '14 FF 00', '54 FF 00', '31 01', '71 01', '4A', '8A');

-- dtc_Abs (ABS, UDS): the ECU (Id = Ecu_Id) and its exchange set (UDS_log.Id = Id_log_UDS).
-- The fault read answers "58 <count> <3 bytes per code>".
CREATE TABLE UDS_ECU (
    Id INTEGER NOT NULL,
    Starting_session_UDS TEXT NOT NULL,
    Config_reference_UDS TEXT NOT NULL,
    Id_log_UDS INTEGER NOT NULL
);
INSERT INTO UDS_ECU VALUES (1, '10 03', '22 F1 87', 1);

CREATE TABLE UDS_log (
    Id INTEGER NOT NULL,
    Adr_req_UDS_log TEXT NOT NULL, Adr_rep_UDS_log TEXT NOT NULL,
    Scan_dtc_req_UDS_log TEXT NOT NULL, Scan_dtc_rep_UDS_log TEXT NOT NULL,
    Delete_dtc_req_UDS_log TEXT NOT NULL, Delete_dtc_rep_UDS_log TEXT NOT NULL,
    Start_test_req_UDS_log TEXT NOT NULL, Start_test_rep_UDS_log TEXT NOT NULL,
    Stop_test_req_UDS_log TEXT NOT NULL,
    Tester_present_req_UDS_log TEXT NOT NULL, Tester_present_rep_UDS_log TEXT NOT NULL,
    Read_battery_volt_req_UDS_log TEXT NOT NULL, Read_battery_volt_rep_UDS_log TEXT NOT NULL,
    Read_ReplVolt_req_UDS_log TEXT NOT NULL, Read_ReplVolt_rep_UDS_log TEXT NOT NULL
);
INSERT INTO UDS_log VALUES (1, '6AD', '6B5', '18 00 FF 00', '58', '14 FF 00', '54', '10 03', '50 03', '10 01',
    '3E 00', '7E 00', '22 D4 0C', '62 D4 0C', '22 D4 0D', '62 D4 0D');

-- dtc_Airbag: the ECU (ID = Ecu_Id), its document and protocol, and its requests (DB_ECU.ID = ID_ECU).
-- The fault memory read answers "58 <count> <2 bytes per code>".
CREATE TABLE DB_OBD (
    ID INTEGER NOT NULL,
    DOC TEXT NOT NULL,
    PROTOCOL TEXT NOT NULL,
    ID_ECU INTEGER NOT NULL
);
INSERT INTO DB_OBD VALUES (1, 'AIRBAG10.pdf', 'KWP2000 CAN', 1);

CREATE TABLE DB_ECU (
    ID INTEGER NOT NULL,
    READ_DTC TEXT NOT NULL, SOL_CMD TEXT NOT NULL, UBAT_WIDTH TEXT NOT NULL, UBAT_WIDTH_OK TEXT NOT NULL,
    REQUEST_FLASH_ERASE TEXT NOT NULL, PULISCI_FAULT_CMD TEXT NOT NULL, PULISCI_FAULT_OK TEXT NOT NULL,
    SOL_STATE_CMD TEXT NOT NULL, SOL_STATE_OK TEXT NOT NULL, EOL_ALLOWED_CMD TEXT NOT NULL, EOL_ALLOWED_OK TEXT NOT NULL,
    LEGGI_MEMORIA_CMD TEXT NOT NULL, LEGGI_MEMORIA_OK TEXT NOT NULL
);
INSERT INTO DB_ECU VALUES (1, '18 00 FF 00', '30 01', '21 0A', '61 0A', '31 FF 00', '14 FF 00', '54 FF 00',
    '21 0B', '61 0B', '21 0C', '61 0C', '18 00 FF 00', '58');

-- dtc_Bsi: the BSI (ECU_ID = Ecu_Id) and its command group (evcs_cmd.id), read through sql_command.
-- Each command's answer (sid) is its service + 0x40; the fault read answers "7F <count> <2 bytes per code>".
CREATE TABLE evcs_ecu (
    ECU_ID INTEGER NOT NULL,
    name TEXT NOT NULL,
    description TEXT NOT NULL,
    evcs_cp00_cq_get_evcs_id INTEGER NOT NULL
);
INSERT INTO evcs_ecu VALUES (1, 'BSI2010', 'Boîtier de servitude intelligent', 1);

CREATE TABLE evcs_cmd (
    id INTEGER NOT NULL,
    name TEXT NOT NULL, sid TEXT NOT NULL, qh TEXT NOT NULL, qh_sid TEXT NOT NULL, ex_c800_clear TEXT NOT NULL,
    ex_c902_stop TEXT NOT NULL, ex_c902_stop_sid TEXT NOT NULL,
    ex_c800_query34_36 TEXT NOT NULL, ex_c800_query34_36_sid TEXT NOT NULL,
    ex_c800_read TEXT NOT NULL, ex_c800_read_sid TEXT NOT NULL,
    ex_c900_write TEXT NOT NULL, ex_c900_write_sid TEXT NOT NULL,
    ex_c800_query30 TEXT NOT NULL, ex_c800_query30_sid TEXT NOT NULL,
    ex_c901_set TEXT NOT NULL, ex_c901_set_sid TEXT NOT NULL,
    ex_c903_session TEXT NOT NULL, ex_c903_session_sid TEXT NOT NULL
);
INSERT INTO evcs_cmd VALUES (1, '10 C0', '50', '21 80', '61', '14 FF 00', '10 81', '50', '21 34', '61', '3F', '7F',
    '3B 90', '7B', '21 30', '61', '3B 91', '7B', '10 C0', '50');

-- dtc_dirassist (power steering): the ECU (ID = Ecu_Id) and its frames in Description_Software
-- (same ID): CIT_INDEX/HW_REF_APPLI_A session, KCA_TAGNAME/INJECTOR_TYPE fault read (answer
-- "58 <count> <3 bytes per code>"), NBR_CYLINDER/REPROG_SUPPORT stop, HW_REF_APPLI_C/D clear.
CREATE TABLE Equipement_Auto_DataVoiture (
    ID INTEGER NOT NULL,
    ECU TEXT NOT NULL,
    ECU_HARDWARE_NR TEXT NOT NULL,
    ECU_SOFTWARE_NR TEXT NOT NULL
);
INSERT INTO Equipement_Auto_DataVoiture VALUES (1, 'DAE2010', '9663471080', '9664018680');

CREATE TABLE Description_Software (
    ID INTEGER NOT NULL,
    REVISION_CODE TEXT NOT NULL, ASSEMBLY_CODE TEXT NOT NULL, CIT_INDEX TEXT NOT NULL,
    HW_REF_APPLI_A TEXT NOT NULL, HW_REF_APPLI_B TEXT NOT NULL, HW_REF_APPLI_C TEXT NOT NULL, HW_REF_APPLI_D TEXT NOT NULL,
    INTERNAL_FREESCALE_TAGNAME TEXT NOT NULL, VW_TYPE TEXT NOT NULL, KCA_TAGNAME TEXT NOT NULL, INJECTOR_TYPE TEXT NOT NULL,
    NBR_CYLINDER TEXT NOT NULL, REPROG_SUPPORT TEXT NOT NULL
);
INSERT INTO Description_Software VALUES (1, 'B', '04', '10 C0', '50 C0', '21 FE', '14 FF 00', '54',
    'DAE_MPC', 'DAE', '18 00 FF 00', '58', '10 81', '50');

-- issue 7
-- Menu_Actions (Strings.LANG_MENU_ACTIONS_SQLLOADER): the actions offered, Calculateur being the ECU
-- position (ECUID column without "Level"); Action_Name_Can/Uds name the row of Table_Name (titre)
-- used on that protocol, 'NULL' when there is none. Entretien takes the row of ID 12000, whose
-- Protocol chooses its requests in utils_sum_up_tmp.
CREATE TABLE SELECT_ACTION (
    ID INTEGER NOT NULL,
    Designation TEXT NOT NULL,
    Calculateur TEXT NOT NULL,
    Carburant TEXT NOT NULL,
    Table_Name TEXT NOT NULL,
    Action_Name_Can TEXT NOT NULL,
    Action_Name_Uds TEXT NOT NULL,
    Action_Name_Kwp TEXT NOT NULL,
    Protocol TEXT NOT NULL
);
INSERT INTO SELECT_ACTION VALUES (1, 'Régénération du filtre à particules', 'ECUEngine', 'Diesel', 'ACTION_COMMANDES', 'REGEN_FAP', 'REGEN_FAP_UDS', 'NULL', '1');
INSERT INTO SELECT_ACTION VALUES (2, 'Codage des injecteurs', 'ECUEngine', 'Diesel', 'ACTION_COMMANDES', 'INJECTOR_CODING', 'INJECTOR_CODING_NEW', 'NULL', '1');
INSERT INTO SELECT_ACTION VALUES (12000, 'Remise à zéro de l''entretien', 'WELRATIX', 'Tous', 'ACTION_COMMANDES', 'RESET_ENTRETIEN', 'RESET_ENTRETIEN', 'NULL', '1');
INSERT INTO SELECT_ACTION VALUES (4, 'Codage de l''autoradio', 'ECURadio', 'Tous', 'ACTION_COMMANDES', 'RADIO_CODING', 'NULL', 'NULL', '1');

-- The frames of each action (Menu_Actions, then Action_Generic / TelecodageInjecteur /
-- TelecodageAutoradio): requests and the text their answer must contain; 'NULL' = no such step.
CREATE TABLE ACTION_COMMANDES (
    titre TEXT NOT NULL,
    Open TEXT NOT NULL, Open_answer TEXT NOT NULL,
    Close TEXT NOT NULL, Close_answer TEXT NOT NULL,
    Tester_present TEXT NOT NULL, Tester_present_answer TEXT NOT NULL,
    Message TEXT NOT NULL, Message_answer TEXT NOT NULL, Message_answer_count INTEGER NOT NULL,
    Consigne TEXT NOT NULL,
    Message2 TEXT NOT NULL, Message2_answer TEXT NOT NULL,
    Init_session TEXT NOT NULL, Init_session_answer TEXT NOT NULL,
    HoldOn_Message_IsActive BOOLEAN NOT NULL, HoldOn_Message TEXT NOT NULL, HoldOn_Message_answer TEXT NOT NULL,
    Consigne_after TEXT NOT NULL,
    Tempo SMALLINT NOT NULL, Tempo_after SMALLINT NOT NULL, Wait_hold_on_ms SMALLINT NOT NULL
);
INSERT INTO ACTION_COMMANDES VALUES ('REGEN_FAP', '10 C0', '50 C0', '10 81', '50 81', '3E 00', '7E', '31 01 04 2A', '71 01 04 2A', 2, 'Moteur chaud au ralenti\Frein à main serré', 'NULL', 'NULL', 'NULL', 'NULL', 1, '31 03 04 2A', '71 03 04 2A 01', 'Régénération terminée\Laisser tourner le moteur 2 minutes', 0, 1000, 500);
INSERT INTO ACTION_COMMANDES VALUES ('REGEN_FAP_UDS', '10 03', '50 03', '10 01', '50 01', '3E 00', '7E 00', '31 01 04 2A', '71 01 04 2A', 2, 'Moteur chaud au ralenti\Frein à main serré', 'NULL', 'NULL', 'NULL', 'NULL', 1, '31 03 04 2A', '71 03 04 2A 01', 'Régénération terminée\Laisser tourner le moteur 2 minutes', 0, 1000, 500);
INSERT INTO ACTION_COMMANDES VALUES ('INJECTOR_CODING', '10 C0', '50 C0', '10 81', '50 81', '3E 00', '7E', '3B 10', '7B 10', 1, 'Contact mis, moteur arrêté\Saisir le code gravé sur l''injecteur', '21 10', '61 10', 'NULL', 'NULL', 0, 'NULL', 'NULL', '', 0, 0, 0);
INSERT INTO ACTION_COMMANDES VALUES ('INJECTOR_CODING_NEW', '10 03', '50 03', '10 01', '50 01', '3E 00', '7E 00', '2E 04 10', '6E 04 10', 1, 'Contact mis, moteur arrêté\Saisir le code gravé sur l''injecteur', '22 04 10', '62 04 10', '27 01', '67 01', 0, 'NULL', 'NULL', '', 0, 0, 0);
INSERT INTO ACTION_COMMANDES VALUES ('RADIO_CODING', '10 C0', '50 C0', '10 81', '50 81', '3E 00', '7E', '3B 20', '7B 20', 1, 'Autoradio allumé\Saisir le code de la carte autoradio', 'NULL', 'NULL', 'NULL', 'NULL', 0, 'NULL', 'NULL', 'Eteindre puis rallumer l''autoradio', 0, 0, 0);

-- Entretien: the requests of the maintenance reset for the protocol of its action row.
-- Action_Name_Can is the text the answer must contain, '0' = the request's service + 0x40;
-- Action_Name_Uds is logged as the wake-up step, Action_Name_Kwp as the label.
CREATE TABLE utils_sum_up_tmp (
    ID INTEGER NOT NULL,
    Calculateur TEXT NOT NULL,
    Action_Name TEXT NOT NULL,
    Action_Name_Can TEXT NOT NULL,
    Action_Name_Uds TEXT,
    Action_Name_Kwp TEXT,
    Action_Result TEXT,
    Action_Force BOOLEAN NOT NULL DEFAULT 0,
    calc_status BOOLEAN NOT NULL DEFAULT 1,
    CaN_fail BOOLEAN NOT NULL DEFAULT 0,
    DeepDiveDiag BOOLEAN NOT NULL DEFAULT 0,
    action_pending BOOLEAN NOT NULL DEFAULT 0,
    pending_reason TEXT,
    Protocol NUMERIC NOT NULL,
    baby_hawk_mode INTEGER
);
INSERT INTO utils_sum_up_tmp VALUES (1, '22 80 00', 'SysNameWELRATIX', '0', '10 C0', 'Lecture du nom système', 'action_ok', 0, 1, 0, 1, 1, NULL, 1, 0);
INSERT INTO utils_sum_up_tmp VALUES (2, '31 01 FF 00', 'RAZ_Entretien', '71 01 FF 00', '10 C0', 'Remise à zéro de l''entretien', 'action_ok', 1, 1, 0, 0, 0, NULL, 1, NULL);
INSERT INTO utils_sum_up_tmp VALUES (3, '22 80 00', 'SysNameISO', '0', '10 03', 'Lecture du nom système', 'action_ok', 0, 1, 0, 0, 1, NULL, 2, 1);
INSERT INTO utils_sum_up_tmp VALUES (4, '31 01 FF 01', 'RAZ_Entretien_UDS', '71 01 FF 01', '10 03', 'Remise à zéro de l''entretien', 'action_ok', 1, 1, 0, 0, 0, NULL, 2, NULL);

-- Menu_Tests: the functional tests ('NAME' = no command on that protocol); ECU is the position.
CREATE TABLE SELECT_TEST (
    Id INTEGER NOT NULL,
    Designation TEXT NOT NULL,
    ECU TEXT NOT NULL,
    CarbType TEXT NOT NULL,
    Table_Name TEXT NOT NULL,
    CAN TEXT NOT NULL,
    Uds TEXT NOT NULL,
    Kwp TEXT NOT NULL
);
INSERT INTO SELECT_TEST VALUES (1, 'Feux de détresse', 'WELRATIX', 'All', 'TEST_COMMANDES', 'FEUX_DETRESSE', 'FEUX_DETRESSE_UDS', 'NAME');
INSERT INTO SELECT_TEST VALUES (2, 'Groupe motoventilateur', 'ECUEngine', 'Diesel', 'TEST_COMMANDES', 'GMV', 'GMV_UDS', 'NAME');
INSERT INTO SELECT_TEST VALUES (3, 'Essuie-vitre arrière', 'WELRATIX', 'All', 'TEST_COMMANDES', 'ESSUIE_AR', 'ESSUIE_AR', 'NAME');

-- The frames of each test (Test_Generic): on (Message_ON), off (Message_OFF), tester present,
-- with an optional hold-on repeated while its answer comes back.
CREATE TABLE TEST_COMMANDES (
    titre TEXT NOT NULL,
    Open TEXT NOT NULL, Open_answer TEXT NOT NULL,
    Close TEXT NOT NULL, Close_answer TEXT NOT NULL,
    Tester_present TEXT NOT NULL, Tester_present_answer TEXT NOT NULL,
    Message_ON TEXT NOT NULL, Message_ON_answer TEXT NOT NULL,
    Message_OFF TEXT NOT NULL, Message_OFF_answer TEXT NOT NULL,
    Consigne TEXT NOT NULL, Action_result TEXT NOT NULL,
    Init_session TEXT, Init_session_answer TEXT,
    HoldOn_Message_IsActive BOOLEAN, HoldOn_Message TEXT, HoldOn_Message_answer TEXT,
    Consigne_after TEXT, Tempo SMALLINT, Tempo_after SMALLINT
);
INSERT INTO TEST_COMMANDES VALUES ('FEUX_DETRESSE', '10 C0', '50 C0', '10 81', '50 81', '3E 00', '7E', '30 A1 03 01', '70 A1 03', '30 A1 00', '70 A1 00', 'Contact mis\Valider pour allumer les feux de détresse', 'Les feux de détresse clignotent\Valider pour les éteindre', NULL, NULL, 0, NULL, NULL, NULL, NULL, NULL);
INSERT INTO TEST_COMMANDES VALUES ('FEUX_DETRESSE_UDS', '10 03', '50 03', '10 01', '50 01', '3E 00', '7E 00', '2F D1 10 03 01', '6F D1 10 03', '2F D1 10 00', '6F D1 10 00', 'Contact mis\Valider pour allumer les feux de détresse', 'Les feux de détresse clignotent\Valider pour les éteindre', '10 03', '50 03', 1, '2F D1 10 03 01', '6F D1 10 03', '', 0, 0);
INSERT INTO TEST_COMMANDES VALUES ('GMV', '1080', '50 80', '1081', '50 81', '3E', '7E', '30 B2 03 01', '70 B2 03', '30 B2 00', '70 B2 00', 'Moteur arrêté, capot ouvert\Valider pour lancer le ventilateur', 'Le ventilateur tourne\Valider pour l''arrêter', NULL, NULL, 0, NULL, NULL, NULL, NULL, NULL);
INSERT INTO TEST_COMMANDES VALUES ('GMV_UDS', '10 03', '50 03', '10 01', '50 01', '3E 00', '7E 00', '2F D2 20 03 01', '6F D2 20 03', '2F D2 20 00', '6F D2 20 00', 'Moteur arrêté, capot ouvert\Valider pour lancer le ventilateur', 'Le ventilateur tourne\Valider pour l''arrêter', NULL, NULL, 0, NULL, NULL, NULL, NULL, NULL);
INSERT INTO TEST_COMMANDES VALUES ('ESSUIE_AR', '10 C0', '50 C0', '10 81', '50 81', '3E 00', '7E', '30 C3 03 01', '70 C3 03', '30 C3 00', '70 C3 00', 'Valider pour lancer l''essuie-vitre arrière', 'L''essuie-vitre balaie\Valider pour l''arrêter', NULL, NULL, 0, NULL, NULL, NULL, NULL, NULL);
