/*
 * Maps fixed keys to the French texts of Menu_Tests and hands them out through getString. The
 * table is built once and only read afterwards. Some values are whole messages. Others are
 * fragments with leading or trailing spaces and brackets, meant to be joined with other text.
 * Three are pack image addresses rather than readable text.
 */
using System.Collections.Generic;

namespace TELDETRO
{
    /// <summary>
    /// Textes de Menu_Tests. Set_On_CAN, Set_Off_CAN et Set_Off_Wakeup sont les images que DialogCable
    /// affiche (son premier argument est une adresse d'image); Press_to_Run est le titre du dialogue.
    /// </summary>
    public static class Langue
    {
        /// <summary>
        /// Keys use the default ordinal, case-sensitive comparer, so a key must be spelled exactly
        /// as here. Many values are halves of one sentence: "Unresponsive" + a name +
        /// "Unresponsive_End" joined gives "Le calculateur X ne répond pas".
        /// </summary>
        private static readonly Dictionary<string, string> textes = new Dictionary<string, string>
        {
            { "Myballoon8", "Chargement des tests fonctionnels" },
            { "Select_Test", "Test sélectionné : " },
            { "No_Test_Selected", "Aucun test sélectionné" },
            { "Not_Available_Start", "Test indisponible (" },
            { "Not_Available", ")." },
            { "Not_Available_Caption", "Test en attente" },
            { "Cnx_Lost", "Connexion à la base perdue : tests non chargés" },
            { "Global1", "Test " },
            { "Unknow", "Calculateur inconnu (" },
            { "Szab1", " : calculateur inconnu (" },
            { "Unresponsive", "Le calculateur " },
            { "Unresponsive_End", " ne répond pas" },
            { "Myngly120", " en attente : calculateur " },
            { "Szab2", " muet" },
            { "Unknow_Project", "Le calculateur " },
            { "Unknow_Project_End", " ne correspond pas au véhicule" },
            { "Szab3", " hors projet véhicule" },
            { "TestGeneric_Not_Apply_to", "Test non applicable au calculateur " },
            { "TestGeneric_Uds_End", " (pas de commande UDS)" },
            { "TestGeneric_Can_End", " (pas de commande CAN)" },
            { "Szab4", " sans commande UDS" },
            { "Szab5", " sans commande CAN" },
            { "Stefazesf1", " disponible sur le calculateur " },
            { "Myngly12", " (UDS, essence)" },
            { "Myngly13", " (diesel)" },
            { "Mandatoire", " (UDS)" },
            { "PetrolCan", " (CAN, essence)" },
            { "CanMandatoire", " (CAN)" },
            { "Test_Not_Applicable_Diesel_Vehicle", "Test non applicable à un véhicule diesel" },
            { "Test_Not_Applicable_Petrol_Vehicle", "Test non applicable à un véhicule essence" },
            { "Myngly170", " : véhicule diesel" },
            { "Myngly180", " : véhicule essence" },
            { "Set_On_CAN", "pack://siteoforigin:,,,/Ressources/cable_uds.png" },
            { "UDS_Cable_Connection", "Branchez le câble en position UDS puis cliquez sur OK." },
            { "Set_Off_CAN", "pack://siteoforigin:,,,/Ressources/cable_can.png" },
            { "CAN_Cable_Disconnection", "Branchez le câble en position CAN puis cliquez sur OK." },
            { "Set_Off_Wakeup", "pack://siteoforigin:,,,/Ressources/cable_reveil.png" },
            { "Vehicle_Disconnection", "Coupez puis remettez le contact pour réveiller le véhicule, puis cliquez sur OK." },
            { "Press_to_Run", "Câble de diagnostic" },
            { "Vehicle_Connect_as_UDS", "Véhicule alimenté en UDS" },
            { "Vehicle_Connect_as_CAN", "Véhicule alimenté en CAN" },
            { "Req_If_Tp", "Réveil du véhicule demandé (présence testeur)" }
        };

        /// <summary>
        /// There is no fallback. An unknown key throws KeyNotFoundException and a null key throws
        /// ArgumentNullException, so a new key must be added to the table before any caller asks
        /// for it.
        /// </summary>
        public static string getString(string key)
        {
            return textes[key];
        }
    }
}
