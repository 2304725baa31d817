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
    ECUAirbagLevel INTEGER NOT NULL
);
INSERT INTO ECUID VALUES ('DEX', 1, 1, 1);

-- The protocols of a position are the ProtocolValue of the rows where <Pos>Level = <Pos>.
CREATE TABLE ECUProtocol (
    ProtocolValue INTEGER NOT NULL,
    WELRATIXLevel INTEGER NOT NULL, WELRATIX INTEGER NOT NULL,
    ECUEngineLevel INTEGER NOT NULL, ECUEngine INTEGER NOT NULL,
    ECUABSLevel INTEGER NOT NULL, ECUABS INTEGER NOT NULL,
    ECUAirbagLevel INTEGER NOT NULL, ECUAirbag INTEGER NOT NULL
);
INSERT INTO ECUProtocol VALUES (1, 1, 1, 0, 1, 1, 1, 0, 1);
INSERT INTO ECUProtocol VALUES (2, 1, 1, 1, 1, 1, 1, 1, 1);
INSERT INTO ECUProtocol VALUES (3, 0, 1, 1, 1, 0, 1, 1, 1);

-- The ECU fitted at each position (<Pos>Level = 1) and the name of its own table.
CREATE TABLE ECU (
    ECUAddress TEXT NOT NULL,
    CP_ECU_Name TEXT NOT NULL,
    WELRATIXLevel INTEGER NOT NULL DEFAULT 0,
    ECUEngineLevel INTEGER NOT NULL DEFAULT 0,
    ECUABSLevel INTEGER NOT NULL DEFAULT 0,
    ECUAirbagLevel INTEGER NOT NULL DEFAULT 0
);
INSERT INTO ECU VALUES ('752', 'BSI2010', 1, 0, 0, 0);
INSERT INTO ECU VALUES ('7E0', 'VP37', 0, 1, 0, 0);
INSERT INTO ECU VALUES ('6AD', 'ABS81', 0, 0, 1, 0);
INSERT INTO ECU VALUES ('772', 'AIRBAG10', 0, 0, 0, 1);

-- Fuel tables (named after DetailPromo.Carburant): the protocol level of each position for each
-- model, 0 when the model has no ECU there.
CREATE TABLE Diesel (
    ShortDescrModel TEXT NOT NULL,
    WELRATIXLevel INTEGER NOT NULL,
    ECUEngineLevel INTEGER NOT NULL,
    ECUABSLevel INTEGER NOT NULL,
    ECUAirbagLevel INTEGER NOT NULL
);
INSERT INTO Diesel VALUES ('WX3', 2, 3, 2, 3);

CREATE TABLE Electrique (
    ShortDescrModel TEXT NOT NULL,
    WELRATIXLevel INTEGER NOT NULL,
    ECUEngineLevel INTEGER NOT NULL,
    ECUABSLevel INTEGER NOT NULL,
    ECUAirbagLevel INTEGER NOT NULL
);
INSERT INTO Electrique VALUES ('WX5', 2, 0, 1, 2);

-- One table per ECU (ECU.CP_ECU_Name): its identification per protocol level.
CREATE TABLE BSI2010 (
    WELRATIXLevel INTEGER NOT NULL,
    VersIPCAN INTEGER, VersIPCCAN INTEGER, VersVP37SDir INTEGER, VersMUX INTEGER,
    TypeIDM INTEGER, TypeIDP INTEGER, TypeIDF INTEGER,
    VendorIDM INTEGER, VendorIDP INTEGER, VendorIDF INTEGER,
    Identification TEXT, Faults TEXT, Parameters TEXT
);
INSERT INTO BSI2010 VALUES (2, 4, 2, 0, 7, 16, 17, 18, 1, 1, 1, '21 80', '17 FF 00', '21 A0');

CREATE TABLE VP37 (
    ECUEngineLevel INTEGER NOT NULL,
    VersIPCAN INTEGER, VersIPCCAN INTEGER, VersVP37SDir INTEGER, VersMUX INTEGER,
    TypeIDM INTEGER, TypeIDP INTEGER, TypeIDF INTEGER,
    VendorIDM INTEGER, VendorIDP INTEGER, VendorIDF INTEGER,
    VersVP37 INTEGER, TypeVP37 INTEGER,
    Identification TEXT, Faults TEXT, Parameters TEXT
);
INSERT INTO VP37 VALUES (3, 3, 1, 5, 0, 32, 33, 34, 2, 2, 2, 37, 1, '22 F1 90', '19 02 FF', '22 F4 0D');

CREATE TABLE ABS81 (
    ECUABSLevel INTEGER NOT NULL,
    VersIPCAN INTEGER, VersIPCCAN INTEGER, VersVP37SDir INTEGER, VersMUX INTEGER,
    TypeIDM INTEGER, TypeIDP INTEGER, TypeIDF INTEGER,
    VendorIDM INTEGER, VendorIDP INTEGER, VendorIDF INTEGER,
    Identification TEXT, Faults TEXT, Parameters TEXT
);
INSERT INTO ABS81 VALUES (1, 1, 0, 0, 2, 48, 49, 50, 3, 3, 3, '21 80', '17 FF 00', '21 C0');
INSERT INTO ABS81 VALUES (2, 2, 1, 0, 2, 48, 49, 50, 3, 3, 3, '21 80', '17 FF 00', '21 C0');

CREATE TABLE AIRBAG10 (
    ECUAirbagLevel INTEGER NOT NULL,
    VersIPCAN INTEGER, VersIPCCAN INTEGER, VersVP37SDir INTEGER, VersMUX INTEGER,
    TypeIDM INTEGER, TypeIDP INTEGER, TypeIDF INTEGER,
    VendorIDM INTEGER, VendorIDP INTEGER, VendorIDF INTEGER,
    Identification TEXT, Faults TEXT, Parameters TEXT
);
INSERT INTO AIRBAG10 VALUES (2, 2, 1, 0, 3, 64, 65, 66, 4, 4, 4, '22 F1 80', '19 02 09', '22 D4 00');
INSERT INTO AIRBAG10 VALUES (3, 3, 1, 0, 3, 64, 65, 66, 4, 4, 4, '22 F1 80', '19 02 09', '22 D4 00');
