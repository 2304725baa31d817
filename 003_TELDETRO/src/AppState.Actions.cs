using System;
using System.Collections.Generic;
using EcuCommunication;
using TELDETRO;

/// <summary>
/// Couche actions et tests de AppState : calculateurs détectés, action ou test choisi, câble,
/// emplacements que EcuController.SaveState remplit, rapport d'entretien.
/// </summary>
public static partial class AppState
{
    #region Calculateurs détectés
    /// <summary>
    /// Calculateurs trouvés par la détection : Test_Generic prend celui dont la colonne de niveau
    /// contient le calculateur du test, le menu et Entretien celui de l'entretien.
    /// </summary>
    public static List<EcuController> Ecus = new List<EcuController>();

    /// <summary>
    /// Valeurs du calculateur en cours, copiées par EcuController.SaveState ou par le menu avant
    /// Entretien et BSI_Lecture_Vin : ProtocolNumber est le protocole (@protocol d'Entretien).
    /// </summary>
    public static string ConnectionStatus;
    public static string ConnectionMode;
    public static string ConnectionLabel;
    public static string TesterAddress;
    public static string EcuAddress;
    public static string SourceId;
    public static string TargetId;
    public static string ServiceId;
    public static string LastCommand;
    public static string LastResponse;
    public static string ProtocolName;
    public static string ProtocolLabel;
    public static string ProtocolNumber;
    public static string CommandBuffer;
    public static bool IsBusy;
    #endregion

    #region Actions et tests
    /// <summary>
    /// Nom du calculateur de la dernière action lancée.
    /// </summary>
    public static string Dernier_Calculateur = string.Empty;

    /// <summary>
    /// Mode démonstration : chaque action affiche d'abord les consignes.
    /// </summary>
    public static bool Mode_Demo;

    /// <summary>
    /// Câble branché ou non avant une action (Menu_Actions).
    /// </summary>
    public static CableState Cable_State = CableState.STOPPED;

    /// <summary>
    /// Alimentation du véhicule pour les tests (Menu_Tests) : CAN au départ.
    /// </summary>
    public static CableState test_canal = CableState.CAN;

    /// <summary>
    /// Réveil du véhicule (présence testeur) demandé avant chaque test.
    /// </summary>
    public static bool Minimode_wakeup;
    public static string v_canal_dialogue = string.Empty;
    public static string v_canal_reponse = string.Empty;

    /// <summary>
    /// Carburant du véhicule choisi dans les mots des tables d'actions et de tests.
    /// </summary>
    public static FuelSelection Fuel = new FuelSelection();

    public sealed class FuelSelection
    {
        /// <summary>
        /// "Diesel", "Petrol" (Sans Plomb, Essence - GPL) ou "Electric", d'après Vehicle.FuelAlias.
        /// </summary>
        public string car_type
        {
            get
            {
                switch (Vehicle.FuelAlias)
                {
                    case "Diesel": return "Diesel";
                    case "Electrique": return "Electric";
                    default: return "Petrol";
                }
            }
        }

        /// <summary>
        /// Carburants pour lesquels les actions sont ouvertes : celui du véhicule.
        /// </summary>
        public List<string> enabled_fuels
        {
            get
            {
                List<string> list = new List<string>();
                if (car_type == "Diesel")
                    list.Add(Strings.LANG_DIESEL_STR);
                else if (car_type == "Petrol")
                    list.Add(Strings.LANG_ESSENCE_STR);
                return list;
            }
        }
    }

    /// <summary>
    /// Envoie request jusqu'à attempts fois; à chaque envoi, lit jusqu'à answers réponses (timeout
    /// millisecondes chacune) et s'arrête à la première qui contient answer. Rend vrai dans ce cas;
    /// response garde la dernière réponse lue.
    /// </summary>
    public static bool SendAndExpect(string request, string answer, int attempts, int answers, uint timeout, out Reply response)
    {
        bool ok = false;
        int i = 0;
        response = new Reply(string.Empty, 0u);
        do
        {
            ResetInterface();
            i++;
            AppendLog("Envoi nbr d'essais : " + i + " : " + request, true);
            SendCommand(request);
            for (int n = 0; n < answers && !ok; n++)
            {
                ReadResponseFrame(out response, timeout);
                ok = response.text.Contains(answer);
                AppendLog("Résultat de la lecture de la réponse " + ok + " : " + response.text, true);
            }
        }
        while (!ok && i < attempts);
        return ok;
    }
    #endregion

    #region Base et rapport
    /// <summary>
    /// Booléen de la colonne nommée, sur la ligne courante de DbReader (0/1 dans la base).
    /// </summary>
    public static bool ReadBoolField(string column)
    {
        return Convert.ToBoolean(DbReader[column]);
    }

    /// <summary>
    /// Rapport de la session : Entretien y ajoute le résultat de chaque entretien.
    /// </summary>
    public static ReportHolder Reports = NewReports();

    private static ReportHolder NewReports()
    {
        ReportHolder holder = new ReportHolder();
        holder.SetItems(new List<ReportItem>());
        return holder;
    }
    #endregion
}
